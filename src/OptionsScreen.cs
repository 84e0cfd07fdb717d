/*
 * Options screen that mirrors the sound, music and notification switches held by OptionsManager
 * and saves each change at once. It also offers a hold-to-confirm game reset and a purchase
 * restore. A true press result in the reset dialog stores the press time, Update measures how long
 * the press has lasted, and a release before then clears the time and cancels. A restore locks
 * clicks and checkbox changes until the purchase system reports completion. Other clicks record a
 * selection and close the screen.
 */
using UnityEngine;

public class OptionsScreen : BaseGameScreen
{
    private GuiCheckBox mSoundCheckBox;
    private GuiCheckBox mMusicCheckBox;
    private GuiCheckBox mNotificationCheckBox;

    private YesNoDialog mYesNoDialog;

    private AppStoreConnectionDialog mConnectionDialog;

    /// <summary>
    /// While true, clicks and checkbox changes are ignored; it stays set for the length of a
    /// restore.
    /// </summary>
    private bool mLockGUI = false;

    /// <summary>
    /// Time the confirm press began; 0 means no hold is in progress.
    /// </summary>
    private float mHoldResetStartTime = 0;
    private float mHoldResetDuration = 3f;
   
    public OptionsScreen()
    {
        mPrefabId = "Prefabs/GUI/Screens/OptionsScreen";
    }

    public void Start()
    {
        base.Start();

        GuiCheckBox[] checkBoxes = mCurrentObject.GetComponentsInChildren<GuiCheckBox>();

        // Checkboxes are matched by object name. All three must exist in the prefab, because their
        // states are set below without checks.
        foreach (GuiCheckBox cb in checkBoxes)
        {
            if (cb.name == "SoundCheckBox")
            {
                mSoundCheckBox = cb;
            }
            else if (cb.name == "MusicCheckBox")
            {
                mMusicCheckBox = cb;
            }
            else if( cb.name == "NotificationCheckBox" )
            {
                mNotificationCheckBox = cb;
            }
        }

        mYesNoDialog = mCurrentObject.GetComponentInChildren<YesNoDialog>();

        mSoundCheckBox.mChecked = OptionsManager.Instance.mSoundOn;
        mMusicCheckBox.mChecked = OptionsManager.Instance.mMusicOn;
        mNotificationCheckBox.mChecked = OptionsManager.Instance.mNotificationsOn;

        mConnectionDialog = mCurrentObject.GetComponentInChildren<AppStoreConnectionDialog>();
        if (mConnectionDialog == null)
        {
            Debug.LogError("no AppStoreConnectionDialog in screen");
        }
    }

    public void OnGUI()
    {
        base.OnGUI();

        if (mLockGUI)
            return;
    }

    public void Update()
    {
        base.Update();

        // For example, a press that begins at 12.0 reaches the 3 s duration at Time.time 15.0, and
        // the reset runs.
        if( mYesNoDialog != null && mYesNoDialog.Active && mHoldResetStartTime != 0f )
        {
            float time = Time.time - mHoldResetStartTime;

            if (time >= mHoldResetDuration)
            {
                ProfileManager.Instance.ResetProfiles();
                // Both handlers are removed before closing, so the dialog does not call back into
                // this screen later.
                mYesNoDialog.OnButtonClick -= DialogButtonClick;
                mYesNoDialog.OnButtonClickBegin -= DialogButtonClickBegin;
                mYesNoDialog.SetActive(false);
                mHoldResetStartTime = 0f;
                // Replaces the ResetGame selection recorded in OnClick.
                mScreenData.AddData<string>("selection", "Back");
                CloseScreen();
            }
        }
    }

    private void DialogButtonClickBegin(bool _result)
    {
        // Only a true result starts the hold timer.
        if (_result)
        {
            mHoldResetStartTime = Time.time;
        }
    }

    private void DialogButtonClick(bool _result)
    {
        // A release of either button cancels a hold that has not reached the duration and detaches
        // both handlers; the next ResetGame click attaches them again.
        mHoldResetStartTime = 0f;
        mYesNoDialog.OnButtonClick -= DialogButtonClick;
        mYesNoDialog.OnButtonClickBegin -= DialogButtonClickBegin;
    }

    public override void SetData(GameScreenData _data, GameObject[] _screens)
    {
        base.SetData(_data, _screens);

        mScreenData = new GameScreenData();
    }

    public override void OnChecked(string _buttonId, bool _checked)
    {
        if (mLockGUI)
            return;

        if (_buttonId == "SoundCheckBox")
        {
            OptionsManager.Instance.mSoundOn = _checked;
        }
        else if (_buttonId == "MusicCheckBox")
        {
            OptionsManager.Instance.mMusicOn = _checked;
        }
        else if( _buttonId == "NotificationCheckBox" )
        {
            OptionsManager.Instance.mNotificationsOn = _checked;
        }

        // Music is re-applied after any checkbox change, not only after the music one.
        if ( OptionsManager.Instance.mMusicOn )
        {
            SoundSystem.Instance.PlayAllMusic();
        }
        else
        {
            SoundSystem.Instance.StopAllMusic();
        }

        OptionsManager.Instance.SaveOptions();

        base.OnChecked(_buttonId, _checked);
    }

    public override bool OnClick(string _buttonId)
    {
        if (mLockGUI)
            return false;

        // Recorded before the branches, so ResetGame and Restore also store their id even though
        // they leave the screen open.
        mScreenData.AddData<string>("selection", _buttonId);

        if (_buttonId == "ResetGame")
        {
            mHoldResetStartTime = 0f;
            mYesNoDialog.OnButtonClick += DialogButtonClick;
            mYesNoDialog.OnButtonClickBegin += DialogButtonClickBegin;

            mYesNoDialog.SetData("All progress will be lost. Are you sure you want to reset game? (hold \"Yes\" button for 3 seconds to reset the progress)");
            mYesNoDialog.SetActive(true);
            return true;
        }
        else if (_buttonId == "Restore")
        {
            if (mConnectionDialog != null)
            {
                mConnectionDialog.SetActive(true);
            }

            mLockGUI = true;

            // OnOperationComplete detaches itself, so each restore keeps a single subscription.
            InAppPurchase.Instance.mOnOperationComplete += OnOperationComplete;
            InAppPurchase.Instance.Restore();

            return true;
        }

        CloseScreen();
        return true;
    }

    public override void OnEscape()
    {
        base.OnEscape();

        mScreenData.AddData<string>("selection", "Back");

        CloseScreen();
    }

    private void OnOperationComplete()
    {
        mLockGUI = false;

        InAppPurchase.Instance.mOnOperationComplete -= OnOperationComplete;

        if (mConnectionDialog != null)
        {
            mConnectionDialog.SetActive(false);
        }
    }
}
