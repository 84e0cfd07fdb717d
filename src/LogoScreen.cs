using UnityEngine;

/// <summary>
/// Shows the logo named by "logoName" for a short while and hands its data on unchanged.
/// </summary>
public class LogoScreen : BaseGameScreen
{
    private float mShowTime = 2f;
    private float mEndTime;
    private bool mClosed = false;

    public LogoScreen()
    {
        mPrefabId = "Prefabs/GUI/Screens/LogoScreen";
    }

    public override void SetData(GameScreenData _data, GameObject[] _screens)
    {
        base.SetData(_data, _screens);

        // The same data goes on, so Core reads the "number" it gave.
        mScreenData = Data;
    }

    public void Start()
    {
        base.Start();

        string logoName = Data.TryGetData<string>("logoName");
        Debug.Log("Logo: " + logoName);

        if (mCurrentObject != null)
        {
            GuiPanel logo = mCurrentObject.GetComponentInChildren<GuiPanel>();
            if (logo != null)
            {
                logo.mTexture = Resources.Load("GUI/Logos/" + logoName) as Texture;
            }

            GuiLabel label = mCurrentObject.GetComponentInChildren<GuiLabel>();
            if (label != null)
            {
                label.mText = logoName;
            }
        }

        mEndTime = Time.time + mShowTime;
    }

    public void Update()
    {
        base.Update();

        if (Time.time >= mEndTime)
        {
            Close();
        }
    }

    public override void OnGUI()
    {
        base.OnGUI();

        // A tap cuts the logo short.
        if (Event.current.type == EventType.MouseDown)
        {
            Close();
        }
    }

    public override void OnEscape()
    {
        base.OnEscape();

        Close();
    }

    private void Close()
    {
        if (mClosed)
            return;

        mClosed = true;
        CloseScreen();
    }
}
