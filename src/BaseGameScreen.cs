using UnityEngine;

/// <summary>
/// A screen added to the Core object: it makes an instance of its prefab in Start and reports
/// to its handlers, with mScreenData, when it closes.
/// </summary>
public class BaseGameScreen : MonoBehaviour
{
    public delegate void OnScreenDoneDelegate(GameScreenData _screenData);

    protected string mPrefabId;
    protected GameScreenData mScreenData;
    protected GameObject mCurrentObject;

    private GameScreenData mData;
    private OnScreenDoneDelegate mOnScreenDone;
    private bool mStartAnimationDone = false;
    private bool mStartAnimationSeen = false;

    /// <summary>
    /// What SetData was given.
    /// </summary>
    public GameScreenData Data
    {
        get { return mData; }
    }

    public virtual void SetData(GameScreenData _data, GameObject[] _screens)
    {
        mData = _data;
    }

    public void Start()
    {
        Object prefab = Resources.Load(mPrefabId);
        if (prefab == null)
        {
            Debug.LogError("No screen prefab " + mPrefabId);
            return;
        }

        mCurrentObject = (GameObject)Instantiate(prefab);

        foreach (GuiElement element in mCurrentObject.GetComponentsInChildren<GuiElement>(true))
        {
            element.SetData(this);
        }

        CheckStartAnimation();
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnEscape();
        }

        if (Input.GetKeyDown(KeyCode.Menu))
        {
            OnMenu();
        }

        CheckStartAnimation();
    }

    public void AddScreenDoneHandler(OnScreenDoneDelegate _handler)
    {
        mOnScreenDone += _handler;
    }

    public void ClearHandlers()
    {
        mOnScreenDone = null;
    }

    protected virtual void CloseScreen()
    {
        if (mOnScreenDone != null)
        {
            mOnScreenDone(mScreenData);
        }
    }

    public virtual void UninitScreen()
    {
        if (mCurrentObject != null)
        {
            Destroy(mCurrentObject);
            mCurrentObject = null;
        }
    }

    /// <summary>
    /// Returns whether the click was handled.
    /// </summary>
    public virtual bool OnClick(string _buttonId)
    {
        return false;
    }

    public virtual void OnChecked(string _buttonId, bool _checked)
    {
    }

    public virtual void OnEscape()
    {
    }

    public virtual void OnMenu()
    {
    }

    /// <summary>
    /// Called once, when the start animation of the prefab's root element has played, or on Start
    /// when it has none.
    /// </summary>
    public virtual void OnStartAnimationDone()
    {
    }

    public virtual void OnGUI()
    {
    }

    private void CheckStartAnimation()
    {
        if (mStartAnimationDone || mCurrentObject == null)
            return;

        GuiElement root = mCurrentObject.GetComponent<GuiElement>();
        if (root != null && root.AnimationPlaying)
        {
            mStartAnimationSeen = true;
            return;
        }

        // The root's own Start begins its animation, which may be after this screen's Start.
        bool hasAnimation = root != null && root.mPlayAnimationAutomaticly && root.mEnabled
            && !string.IsNullOrEmpty(root.mStartAnimation) && root.animation != null
            && root.animation.GetClip(root.mStartAnimation) != null;
        if (hasAnimation && !mStartAnimationSeen)
            return;

        mStartAnimationDone = true;
        OnStartAnimationDone();
    }
}
