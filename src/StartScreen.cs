/*
 * Start menu that hides its achievements and leaderboards buttons and returns the id of any other
 * clicked button as the selection. On escape it asks whether to quit. A confirmed quit sets a flag
 * and a time that Update checks, calling Application.Quit just over 0.3 s later.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class StartScreen : BaseGameScreen
{
    /// <summary>
    /// Bound to natively linked code through the __Internal library name.
    /// </summary>
    [DllImport("__Internal")]
    public static extern void ShowLeaderboardUI(string _leaderboardId, bool _hideCrystal);

    [DllImport("__Internal")]
    public static extern void ShowAchievementUI(bool _hideCrystal);

    private ProfileManager.Profile mCurPlayer;

    private GameObject mAchievementsButton;
    private GameObject mLeaderboardsButton;

    private YesNoDialog mYesNoDialog;

    private bool mNeedExit = false;

    private float mTime = 0;

    public StartScreen()
    {
        mPrefabId = "Prefabs/GUI/Screens/StartScreen";
    }

    public void Start()
    {
        base.Start();

        mAchievementsButton = mCurrentObject.transform.Find("Board/Achievements").gameObject;
        mLeaderboardsButton = mCurrentObject.transform.Find("Board/Leaderboards").gameObject;

        mYesNoDialog = mCurrentObject.GetComponentInChildren<YesNoDialog>();

        if (mAchievementsButton != null)
        {
            mAchievementsButton.active = false;
        }

        if (mLeaderboardsButton != null)
        {
            mLeaderboardsButton.active = false;
        }
     }

    public override void OnStartAnimationDone()
    {
        base.OnStartAnimationDone();

    }

    public override void OnEscape()
    {
        base.OnEscape();

        // The handler is attached on each escape and detaches itself on the first answer,
        // whichever answer it is.
        mYesNoDialog.OnButtonClick += DialogButtonClick;
        mYesNoDialog.SetActive(true);
    }

    private void DialogButtonClick(bool _result)
    {
        mYesNoDialog.OnButtonClick -= DialogButtonClick;

        if (_result)
        {
            Debug.Log("App quit");

            mNeedExit = true;
            mTime = Time.time;
        }   
    }

    public void Update()
    {
        base.Update();

        if (mNeedExit)
        {
            // For example, a quit confirmed at 5.0 happens on the first frame after 5.3.
            if (mTime+0.3 < Time.time)
            {
                Application.Quit();
            }
        }
    }

    public override void SetData(GameScreenData _data, GameObject[] _screens)
    {
        base.SetData(_data, _screens);

        mScreenData = new GameScreenData();
    }

    public override bool OnClick(string _buttonId)
    {
        // These two ids are consumed without recording a selection or closing the screen.
        if (_buttonId == "Achievements")
        {
            return true;
        }
        else if (_buttonId == "Leaderboards")
        {
            return true;
        }

        mScreenData.AddData<string>("selection", _buttonId);

        CloseScreen();

        return true;
    }
}
