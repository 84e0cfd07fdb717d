/*
 * Loading screen that stays alive across scene loads. It closes itself once the level manager,
 * taken from the screen data, reports that loading has ended. Start also opens a terms session
 * with both consent flags set to false.
 */
using UnityEngine;

public class LoadingScreen : BaseGameScreen
{
    private LevelManager mLevelManager;
    private LoadingRenderer mLoadingRenderer;

    public LoadingScreen()
    {
        mPrefabId = "Prefabs/GUI/Screens/LoadingScreen";
    }

    public void Start()
    {
        base.Start();

        InitData();

        mLoadingRenderer = mCurrentObject.GetComponent<LoadingRenderer>();
        mLoadingRenderer.SetLevelManager(mLevelManager);

        DontDestroyOnLoad(mCurrentObject);

        bool gdprAge = false;
        bool gdprConsent = false;

        Terms.initialiseTermsSession(gdprAge, gdprConsent, Terms.ComplianceLevel.FULLY_COMPLIANT);
    }

    public override void SetData(GameScreenData _data, GameObject[] _screens)
    {
        base.SetData(_data, _screens);

        // Copies the incoming data and adds the scene_id entry looked up through Data.
        mScreenData = new GameScreenData(_data);
     
        mScreenData.AddData<string>("scene_id", Data.TryGetData<string>("scene_id"));
    }

    public void Update()
    {
        base.Update();

        // Checked every frame, so the screen closes on the first frame after loading ends.
        if (!mLevelManager.IsInLoadProgress())
        {
            CloseScreen();
        }
    }

    private void InitData()
    {
        mLevelManager = Data.TryGetData<LevelManager>("level_manager");
    }
}
