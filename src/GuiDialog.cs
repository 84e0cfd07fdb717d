using UnityEngine;

/// <summary>
/// A dialog's component sits on an active object, so GetComponentInChildren finds it, and shows or
/// hides the objects below it. Its backing panel is drawn over the screen and swallows the clicks
/// behind it; its buttons answer the dialog, never the screen.
/// </summary>
public class GuiDialog : MonoBehaviour
{
    private bool mActive = false;
    private bool mInited = false;
    private GuiLabel mMessage;
    protected GuiButton[] mButtons;

    public bool Active
    {
        get { return mActive; }
    }

    public void Start()
    {
        Init();
        Show(mActive);
    }

    public void SetData(string _message)
    {
        Init();
        if (mMessage != null)
        {
            mMessage.mText = _message;
        }
    }

    public void SetActive(bool _active)
    {
        Init();
        mActive = _active;
        Show(_active);
    }

    protected virtual void OnButtonPress(string _buttonId)
    {
    }

    protected virtual void OnButtonRelease(string _buttonId)
    {
        SetActive(false);
    }

    /// <summary>
    /// Done on first use too, as a screen may call the dialog before the dialog's Start.
    /// </summary>
    protected void Init()
    {
        if (mInited)
            return;
        mInited = true;

        GuiLabel[] labels = gameObject.GetComponentsInChildren<GuiLabel>(true);
        if (labels.Length > 0)
        {
            mMessage = labels[0];
        }

        mButtons = gameObject.GetComponentsInChildren<GuiButton>(true);
        foreach (GuiButton button in mButtons)
        {
            button.mOnPress = OnButtonPress;
            button.mOnClick = OnButtonRelease;
        }
    }

    private void Show(bool _show)
    {
        int count = transform.GetChildCount();
        for (int i = 0; i < count; ++i)
        {
            transform.GetChild(i).gameObject.SetActiveRecursively(_show);
        }
    }
}
