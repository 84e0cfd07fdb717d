/*
 * Shows the levels of one episode. SetData takes the Episode passed in under "episode", and Start
 * loads its background and walks its levels, numbering each opened level's button and giving the
 * rest lock textures while recording them in mLockedLevels. Clicking an open level stores it as
 * selected_level with backButton false and closes the screen; back or escape sets backButton true.
 * Clicking a locked level offers the unlock purchase, and a successful purchase restores every
 * recorded button.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LevelsScreen : BaseGameScreen
{
    private Episode mEpisodeData = null;
    private int mCurEpisode = 0;
    private Texture mBG = null;
    private List<string> mLockedLevels = null;

    private YesNoDialog mYesNoDialog = null;
    AppStoreConnectionDialog mConnectionDialog = null;
    bool mLockGUI = false;


    public LevelsScreen()
    {
        mPrefabId = "Prefabs/GUI/Screens/LevelsScreen";
    }

    public override void SetData(GameScreenData _data, GameObject[] _screens)
    {
        base.SetData(_data, _screens);

        // Outgoing data starts empty; only backButton and, for a level pick, selected_level are
        // added later.
        mScreenData = new GameScreenData();
        mEpisodeData = Data.TryGetData<Episode>("episode");
    }

    public void Start()
    {
        base.Start();

        mCurEpisode = Data.TryGetData<int>("curEpisode");

        mYesNoDialog = mCurrentObject.GetComponentInChildren<YesNoDialog>();
        mYesNoDialog.OnButtonClick += DialogButtonClick;

        mConnectionDialog = mCurrentObject.GetComponentInChildren<AppStoreConnectionDialog>();
        if (mConnectionDialog == null)
            Debug.LogError("no AppStoreConnectionDialog in screen");

        InAppPurchase.Instance.mOnLevelsOpened = OnLevelsOpened;

        // The background is loaded by the episode's texture name and unloaded on back or escape,
        // but not when a level is chosen.
        mBG = Resources.Load(mEpisodeData.TextureBackGroundName) as Texture;
        GuiPanel background = mCurrentObject.GetComponentsInChildren<GuiPanel>().FirstOrDefault(p => p.name == "background");
        if (background != null)
            background.mTexture = mBG;

        Texture texLocked = Resources.Load("GUI/LevelsScreen/level_icon_lock") as Texture;
        Texture texLockedDown = Resources.Load("GUI/LevelsScreen/level_icon_lock_down") as Texture;

        // A level's number in the profile is its index in the episode.
        mLockedLevels = new List<string>();
        ProfileManager.Profile profile = ProfileManager.Instance.GetCurProfile();
        GuiButton[] buttons = mCurrentObject.GetComponentsInChildren<GuiButton>();
        // Buttons are matched by each level's ButtonId; a level whose button is missing is skipped
        // and never recorded as locked.
        for (int i = 0; i < mEpisodeData.Levels.Count; i++)
        {
            string buttonId = mEpisodeData.Levels[i].ButtonId;
            GuiButton button = buttons.FirstOrDefault(b => b.name == buttonId);
            if (button == null)
                continue;

            GuiNumbers number = button.gameObject.GetComponent<GuiNumbers>();
            if (profile.LevelOpened(mCurEpisode, i))
            {
                if (number != null)
                {
                    number.mText = (i + 1).ToString();
                    number.Resize();
                }
            }
            else
            {
                // Locked buttons get the lock icons and hide their number; their names are kept so
                // OnLevelsOpened can restore them.
                button.SetTextures(texLocked, texLockedDown, null);
                if (number != null)
                    number.enabled = false;
                mLockedLevels.Add(buttonId);
            }
        }
    }

    public override void UninitScreen()
    {
        base.UninitScreen();
    }

    public override void OnEscape()
    {
        base.OnEscape();

        mScreenData.AddData<bool>("backButton", true);
        Resources.UnloadAsset(mBG);
        CloseScreen();
    }

    public override bool OnClick(string _buttonId)
    {
        if (mLockGUI)
            return false;
            
        if (mYesNoDialog.Active)
            return false;

        // SingleOrDefault throws if two levels share a ButtonId, and gives null for ids like back
        // that belong to no level.
        OneLevel level = mEpisodeData.Levels.SingleOrDefault(id => id.ButtonId == _buttonId);

        if (_buttonId == "back")
        {
            mScreenData.AddData<bool>("backButton", true);
            Resources.UnloadAsset(mBG);
            CloseScreen();
            return true;
        }

        if (level != null)
        {
            if (mLockedLevels.Contains(_buttonId))
            {
                // SAMSUNG builds offer no purchase, so the click is consumed without a dialog.
                if (mYesNoDialog.Active || OptionsManager.CurrentBuildType == OptionsManager.BuildType.SAMSUNG)
                    return true;

                string price = InAppPurchase.Instance.GetIAPPrice(OptionsManager.LevelsOpenedId);

                mYesNoDialog.SetData("Unlock all levels for " + price + "?");
                mYesNoDialog.SetActive(true);
                return true;
            }

            mScreenData.AddData<bool>("backButton", false);
            mScreenData.AddData<OneLevel>("selected_level", level);
            CloseScreen();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only a yes answer shows the connection dialog and starts the purchase; input stays locked
    /// until OnOperationComplete.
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
    /// Detaches itself so the handler runs once per purchase, then unlocks input.
    /// </summary>
    void OnOperationComplete()
    {
        mLockGUI = false;
        InAppPurchase.Instance.mOnOperationComplete -= OnOperationComplete;

        if (mConnectionDialog != null)
            mConnectionDialog.SetActive(false);            
    }

    /// <summary>
    /// Restores the normal icons and numbers on every button named in mLockedLevels, then empties
    /// the list so later clicks on those levels go straight to selection.
    /// </summary>
    void OnLevelsOpened()
    {
        Debug.Log("OnLevelsOpened");

        Texture2D texNormal = (Texture2D)Resources.Load("GUI/LevelsScreen/level_icon2");
        Texture2D texActive = (Texture2D)Resources.Load("GUI/LevelsScreen/level_icon_down2");

        GuiButton[] buttons = mCurrentObject.GetComponentsInChildren<GuiButton>();
        foreach (GuiButton button in buttons)
        {
            if (mLockedLevels.Contains(button.name))
            {
                button.SetTextures(texNormal, texActive, null);
                GuiNumbers gn = button.gameObject.GetComponent<GuiNumbers>();
                if (gn != null)
                    gn.enabled = true;
            }
        }

        mLockedLevels = new List<string>();
    }
}
