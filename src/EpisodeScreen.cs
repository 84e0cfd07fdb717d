/*
 * Drives the episode-selection screen. On Start it reads the current and previous episode from the
 * incoming screen data, turns the MainMenuManager camera to the matching room, and marks each
 * EpisodeDoor open or closed by comparing the profile's stars with the episode's NeedToOpen. In
 * OnGUI, mouse drags rotate the camera, and a mouse-up that raycasts onto a door stores it in
 * mCurClicked. The manager then calls back OnDoorOpened, which either opens the episode or shows a
 * dialog offering the unlock purchase. Confirming that dialog starts a purchase through
 * InAppPurchase and locks input until its completion callback fires.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EpisodeScreen : BaseGameScreen
{
    protected GuiButton mLeft = null;
    protected GuiButton mRight = null;

    protected LevelsSet mEpisodes = null;
    protected int mCurEpisode = 0;

    protected YesNoDialog mYesNoDialog = null;
    protected OkDialog mOkDialog = null;
    List<GuiButton> mRoomButtons = null;

    MainMenuManager mManager = null;
    GuiButton mUnlockButton = null;
    AppStoreConnectionDialog mConnectionDialog = null;
    bool mLockGUI = false;

    int mCurStars = 0;

    List<EpisodeDoor> mDoors = null;
    /// <summary>
    /// Null while no drag is in progress; set to the pointer x on the first drag event accepted
    /// while the manager is stationary, and reset to null on mouse-up.
    /// </summary>
    float? mCoordInitial = null;
    float mCoordLast = 0;
    /// <summary>
    /// Door hit by the last mouse-up; while it is non-null, OnGUI and OnClick ignore input until
    /// OnDoorOpened clears it.
    /// </summary>
    EpisodeDoor mCurClicked = null;

    public EpisodeScreen()
    {
        mPrefabId = "Prefabs/GUI/Screens/EpisodeScreen";
    }

    public override void SetData(GameScreenData _data, GameObject[] _screens)
    {
        base.SetData(_data, _screens);

        // Starts a new outgoing data set seeded with the incoming curEpisode; GoToEpisode later
        // adds the chosen episode and its index.
        mScreenData = new GameScreenData();
        mScreenData.AddData<int>("curEpisode", Data.TryGetData<int>("curEpisode"));
    }

    public void Start()
    {
        base.Start();

        mDoors = new List<EpisodeDoor>();
        mRoomButtons = new List<GuiButton>();

        mManager = FindObjectOfType(typeof(MainMenuManager)) as MainMenuManager;
        if (mManager == null)
            throw new System.Exception("No MainMenuManager in scene");

        mConnectionDialog = mCurrentObject.GetComponentInChildren<AppStoreConnectionDialog>();
        if (mConnectionDialog == null)
            Debug.LogError("no AppStoreConnectionDialog in screen");

        // These callbacks are assigned with = rather than added, so this screen replaces any
        // handler registered before it.
        InAppPurchase.Instance.mOnLevelsOpened = OnLevelsOpened;

        mManager.mOnDoorOpened = OnDoorOpened;
        mManager.mOnRoomSeted = SetCurRoom;
        
        mCurEpisode = Data.TryGetData<int>("curEpisode");
        int prevEpisode = -1;
        if (Data.HasData<int>("prevEpisode"))
            prevEpisode = Data.TryGetData<int>("prevEpisode");

        mYesNoDialog = mCurrentObject.GetComponentInChildren<YesNoDialog>();
        mYesNoDialog.OnButtonClick += DialogButtonClick;
        
        mOkDialog = mCurrentObject.GetComponentInChildren<OkDialog>();

        GuiButton[] buttons = mCurrentObject.GetComponentsInChildren<GuiButton>();

        // Single throws if the prefab has no button or more than one button with the given name,
        // so each of these names must be unique in the screen.
        mLeft = buttons.Single(g => g.name == "Left");
        mRight = buttons.Single(g => g.name == "Right");

        mEpisodes = Data.TryGetData<LevelsSet>("Episodes");

        mRoomButtons.Add(buttons.Single(g => g.name == "room1"));
        mRoomButtons.Add(buttons.Single(g => g.name == "room2"));
        mRoomButtons.Add(buttons.Single(g => g.name == "room3"));
        mRoomButtons.Add(buttons.Single(g => g.name == "room4"));
        mRoomButtons.Add(buttons.Single(g => g.name == "room5"));
        mRoomButtons.Add(buttons.Single(g => g.name == "room6"));

        mUnlockButton = buttons.Single(g => g.name == "unlock");
        // The unlock button shows only when the purchase flag is off and the profile hasn't opened
        // every level; the per-episode level count is taken from episode 0.
        mUnlockButton.gameObject.active = !OptionsManager.Instance.mLevelsOpened && !ProfileManager.Instance.GetCurProfile().AllLevelsOpened(mEpisodes.Episodes.Count, mEpisodes.Episodes[0].Levels.Count);

        if (OptionsManager.CurrentBuildType == OptionsManager.BuildType.SAMSUNG)
            mUnlockButton.gameObject.active = false;

        // Room numbers are episode index plus one. With no prevEpisode the camera goes straight to
        // the current room; otherwise it is set on the previous room and then on the current one,
        // with the flag true only when both match (e.g. prev 1, cur 2 gives rooms 2 then 3, flag
        // false).
        if (prevEpisode == -1)
            mManager.LookAtRoom(mCurEpisode + 1, false);
        else
        {
            mManager.LookAtRoom(prevEpisode + 1, true);
            mManager.LookAtRoom(mCurEpisode + 1, (prevEpisode == mCurEpisode));
        }

        SetButtons();

        mDoors = mManager.GetEpisodeDoors();

        int opened = 0;
        // The star total for the range 0..Count is the single value every episode's NeedToOpen is
        // compared against.
        mCurStars = ProfileManager.Instance.GetCurProfile().GetCurStars(0, mEpisodes.Episodes.Count);

        for (int i=0; i<mEpisodes.Episodes.Count; i++)
        {
            bool finish = EpisodeAvailable(i) || (OptionsManager.Instance.mLevelsOpened);
            if (finish) opened++;

            int need = mEpisodes.Episodes[i].NeedToOpen;

            // Doors are matched to episodes by their mCurEpisode, so several doors may share one
            // episode, and a door whose index matches no episode keeps its prefab values.
            foreach (EpisodeDoor door in mDoors)
                if (door.mCurEpisode == i)
                {
                    door.mStarsNeed = need;
                    door.mIsClosed = !finish;
                }
        }
        
        GuiNumbers[] numbers = mCurrentObject.GetComponentsInChildren<GuiNumbers>();
        foreach (GuiNumbers number in numbers)
        {
            if (number.name == "Stars")
            {
                number.mText = mCurStars.ToString();
                number.Resize();
                break;
            }
        }
        
        // When episode 0 has no finished levels, the manager plays its help effect.
        if (ProfileManager.Instance.GetCurProfile().GetDoneLevels(0).Count == 0)
            mManager.PlayHelpEffect();
    }

    public void UnlockAllDoors()
    {
        foreach (var d in mDoors)
            d.mIsClosed = false;
    }

    private void OnGUI()
    {
        base.OnGUI();

        // Input is ignored while a purchase runs, a door click is pending, or either dialog is
        // open.
        if (mLockGUI)
            return;

        if (mCurClicked != null)
            return;

        if (mYesNoDialog.Active)
            return;

        if (mOkDialog.Active)
            return;

        if (Event.current.type == EventType.MouseDrag)
        {
            // A drag starts only when the manager reports IsStay; the first accepted event just
            // records the x position and returns.
            if (mCoordInitial == null)
            {
                if (mManager.IsStay())
                {
                    mCoordInitial = Input.mousePosition.x;
                    mCoordLast = Input.mousePosition.x;
                }
                return;
            }

            // The angle is the pixel distance divided by 20, measured from mCoordLast, which is
            // set at drag start; e.g. dragging 100 px left gives diff 100 and an angle of 5.
            float diff = mCoordLast - Input.mousePosition.x;
            mManager.SetCameraOffsetAngle(diff / 20);
        }

        // If the camera is stationary, mouse-up raycasts for a door and tells the manager whether
        // that episode is available. Then, if a drag was in progress, it releases the camera
        // offset and refreshes the arrow buttons.
        if (Event.current.type == EventType.MouseUp)
        {
            if (mManager.IsStay())
            {
                mCurClicked = ClickOnDoor();
            }

            if (mCurClicked != null)
            {
                mManager.CurRoomSelected(EpisodeAvailable(mCurClicked.mCurEpisode));
            }

            if (mCoordInitial == null)
                return;

            mManager.ReleaseCameraOffsetAngle();
            SetButtons();

            mCoordInitial = null;
        }
    }

    /// <summary>
    /// Serves both yes/no prompts; only a yes answer shows the connection dialog, locks input and
    /// starts the purchase.
    /// </summary>
    void DialogButtonClick(bool _result)
    {
        if (!_result)
            return;

        if (mConnectionDialog != null)
            mConnectionDialog.SetActive(true);

        mLockGUI = true;
        InAppPurchase.Instance.mOnOperationComplete += OnOperationComplete;
        InAppPurchase.Instance.Buy(OptionsManager.LevelsOpenedId);
    }

    /// <summary>
    /// Removes itself so each purchase attempt runs it once, then unlocks input and hides the
    /// connection dialog.
    /// </summary>
    void OnOperationComplete()
    {
        mLockGUI = false;
        InAppPurchase.Instance.mOnOperationComplete -= OnOperationComplete;

        if (mConnectionDialog != null)
            mConnectionDialog.SetActive(false);
    }

    /// <summary>
    /// Opens every door in place and hides the unlock button without reloading the screen.
    /// </summary>
    void OnLevelsOpened()
    {
        Debug.Log("OnLevelsOpened");
        UnlockAllDoors();

        if (mUnlockButton != null)
            mUnlockButton.gameObject.active = false;
    }

    /// <summary>
    /// A warning is logged and the call ignored unless a door click is pending. mCurClicked is
    /// cleared after GoToEpisode, so input resumes even when a dialog was shown instead of leaving.
    /// </summary>
    void OnDoorOpened(int _episodeNum)
    {
        if (mCurClicked == null)
        {
            Debug.LogWarning("Call OnDoorOpened with null mCurClicked");
            return;
        }

        GoToEpisode(_episodeNum);
        mCurClicked = null;
    }

    /// <summary>
    /// Episode 0 and negative indices are always open; others need the star total to reach
    /// NeedToOpen. For example, 12 stars opens an episode needing 12 but not one needing 13.
    /// </summary>
    bool EpisodeAvailable(int _episodeNum)
    {
        if (OptionsManager.Instance.mLevelsOpened)
            return true;

        if (_episodeNum <= 0)
            return true;

        int need = mEpisodes.Episodes[_episodeNum].NeedToOpen;

        bool result = (mCurStars >= need);

        return result;
    }

    void GoToEpisode(int _episodeNum)
    {
        mCurEpisode = _episodeNum;

        // A locked episode never closes the screen: SAMSUNG builds get a plain notice, and others
        // get a yes/no offering the purchase at the store price.
        if ((mCurEpisode > 0) && (!EpisodeAvailable(_episodeNum) && !OptionsManager.Instance.mLevelsOpened))
        {
            if (OptionsManager.CurrentBuildType == OptionsManager.BuildType.SAMSUNG)
            {
                mOkDialog.SetData("You don't have enough stars. Earn more by playing the levels.");
                mOkDialog.SetActive(true);
                return;
            }

            string price = InAppPurchase.Instance.GetIAPPrice(OptionsManager.LevelsOpenedId);

            mYesNoDialog.SetData("You don't have enough stars. Earn more by playing the levels, or unlock all levels for " + price + ".");
            mYesNoDialog.SetActive(true);
            return;
        }

        // The chosen episode and its index go into the outgoing data and become the profile's last
        // episode, saved before closing.
        mScreenData.AddData<Episode>("episode", mEpisodes.Episodes[mCurEpisode]);
        mScreenData.AddData<int>("curEpisode", mCurEpisode);

        ProfileManager.Instance.GetCurProfile().mLastEpisode = mCurEpisode;
        ProfileManager.Instance.SaveProfile();

        CloseScreen();
    }

    void UnlockAll()
    {
        if (mYesNoDialog.Active)
            return;

        if (OptionsManager.CurrentBuildType == OptionsManager.BuildType.SAMSUNG)
        {
            return;
        }

        string price = InAppPurchase.Instance.GetIAPPrice(OptionsManager.LevelsOpenedId);

        mYesNoDialog.SetData("Unlock all levels for "+ price + "?");
        mYesNoDialog.SetActive(true);        
    }

    /// <summary>
    /// Returns the EpisodeDoor found on the first hit collider or its children; RaycastAll does not
    /// sort hits by distance.
    /// </summary>
    private EpisodeDoor ClickOnDoor()
    {
        Ray ray = mManager.CurCamera.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
        RaycastHit[] hits = Physics.RaycastAll(ray);

        EpisodeDoor result = null;

        foreach (RaycastHit hit in hits)
        {
            if ((result = hit.collider.gameObject.GetComponentInChildren<EpisodeDoor>()) != null)
            {
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// The arrow buttons' enabled flags mirror whether the manager can move to a previous or next
    /// room.
    /// </summary>
    private void SetButtons()
    {
        mLeft.enabled = mManager.PrevEnabled();
        mRight.enabled = mManager.NextEnabled();
    }

    private void MoveLeft()
    {
        mManager.LookAtPrevRoom();
        SetButtons();
    }

    private void MoveRight()
    {
        mManager.LookAtNextRoom();
        SetButtons();
    }

    /// <summary>
    /// Disables the button of the current room index and enables the others; index 0 is room1.
    /// </summary>
    private void SetCurRoom(int _roomNum)
    {
        for (int i=0; i<mRoomButtons.Count; i++)
        {
            mRoomButtons[i].SetEnabled(i != _roomNum);
        }
    }

    public override void OnEscape()
    {
        base.OnEscape();
        mManager.LookAtMainMenu();
        // Clearing mScreenData means nothing is passed on when leaving back to the main menu.
        mScreenData = null;
        CloseScreen();
    }

    public override bool OnClick(string _buttonId)
    {
        // Unlike OnGUI, an open ok dialog does not block these buttons.
        if (mLockGUI)
            return false;

        if (mCurClicked != null)
            return false;

        if (mYesNoDialog.Active)
            return false;

        switch (_buttonId)
        {
             case "back":
                mManager.LookAtMainMenu();
                mScreenData = null;
                CloseScreen();
                break;
            case "Left":
                MoveLeft();
                break;
            case "Right":
                MoveRight();
                break;
            case "unlock":
                UnlockAll();
                break;
        }

        return false;
    }
}
