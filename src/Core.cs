/*
 * Runs the game's top level on one persistent GameObject. At startup it sets the screen scale and
 * font, starts the analytics and social services, parses the level set, loads profiles and
 * options, and shows the first logo screen. Each screen is a component that ShowScreen adds to
 * this object. When a screen reports it is done, OnScreenDone checks the type of the screen that
 * just finished, picks the next one and passes a GameScreenData bag along. Scene changes go
 * through BeginLoading, which shows the LoadingScreen with a scene id that OnScreenDone later
 * reads to choose the next screen. mCurEpisode and mCurLevel carry the player's position between
 * these handlers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Linq;

/// <summary>
/// Главный класс игры.
/// Собирает все игровые части, переключает между игровыми экранами.
/// </summary>
public partial class Core : MonoBehaviour
{
	/// <summary>
	/// Reference height the UI is laid out for; YRate scales against it.
	/// </summary>
	const float mDefaultHeight = 768;
	
    /// <summary>
    /// Score thresholds for one, two and three stars, read by GetStarsCount. They must stay
    /// ascending, because that method checks from the highest threshold down.
    /// </summary>
    public static int mStarScores1 = 460;
	public static int mStarScores2 = 1000;
	public static int mStarScores3 = 1540;
	
	/// <summary>
	/// Camera object handed to the sound system and initialised at the end of Start.
	/// </summary>
	public GameObject mCameraObject;
	
    // отдельные классы, отвечающие за рассчет и хранение прогресса и настроек
    ProfileManager mProfileManager;
    OptionsManager mOptionsManager;

    /// <summary>
    /// Управление игровыми объектами.
    /// Потребность в этом продиктована желанием разделить "мир" игры матрёшки и игровой логики.
    /// Что будет необходимо в случае перестановки бомбы, к примеру.
    /// Движок сам не умеет правильно высчитывать множественные реакции, что не есть хорошо.
    /// </summary>
    LevelManager mLevelManager;

    /// <summary>
    /// Screen component currently attached to this object. ShowScreen replaces it, and OnScreenDone
    /// branches on its runtime type.
    /// </summary>
    BaseGameScreen mCurGameScreen;
	
	AchievementManager mAchievementManager;
	
	/// <summary>
	/// Data bag most recently passed to ShowScreen.
	/// </summary>
	GameScreenData mLastScreenData;
	
	/// <summary>
	/// Готовый набор уровней, прошедший распарсивание
	/// </summary>
	LevelsSet mLevels;
	
	public List<FontElement> mFonts;
	
    /// <summary>
    /// Текущий уровень.
    /// </summary>
    OneLevel mCurLevel;

    /// <summary>
    /// Index into mLevels.Episodes of the episode being played or browsed. The analytics labels and
    /// the level-result handlers look up mCurLevel's position in this episode's list.
    /// </summary>
    int mCurEpisode;
	
	int mLevelsCount;
	
	FlurryAgent mFlurry;

	/// <summary>
	/// Ratio of the screen's shorter side to the reference height, set once in Start. For example,
	/// a 1080 by 1920 screen gives 1080 / 768 = 1.40625.
	/// </summary>
	public static float YRate
	{
		get
		{
			return mYRate;
		}
		private set
		{
			mYRate = value;
		}
	}
	
	/// <summary>
	/// Font chosen in Start for the screen size. It stays unset if no entry in mFonts has a
	/// threshold at or below the screen height.
	/// </summary>
	public static UnityEngine.Font CurrentFont
	{
		get
		{
			return mCurrentFont;
		}
		private set
		{
			mCurrentFont = value;
		}
	}
	
	static float mYRate;
	
	static UnityEngine.Font mCurrentFont;

	
    /// <summary>
    /// Maps a level score to 0–3 stars by checking the highest threshold first. A score of 1000
    /// gives 2 stars, 1540 gives 3, and 459 gives 0.
    /// </summary>
    public static int GetStarsCount(int _score)
    {
        if (_score >= mStarScores3)
            return 3;
        if (_score >= mStarScores2)
            return 2;
        if (_score >= mStarScores1)
            return 1;
        return 0;
    }

    /// <summary>
    /// Unity entry point. The steps run in order because later ones need earlier state: the level
    /// set must be parsed and profiles loaded before the logo screens lead into the menus.
    /// </summary>
    public void Start()
    {
		AchievementGUIManager guiManager = GetComponent<AchievementGUIManager>();
		mAchievementManager = AchievementManager.Instance;
		mAchievementManager.SetData(guiManager);
		
        // Keeps this object, and with it the current screen component, alive across scene loads
        // done by the level manager.
        DontDestroyOnLoad(gameObject);

        // Uses the shorter screen side, so the scale is the same in portrait and landscape.
        int height = Screen.height < Screen.width ? Screen.height : Screen.width;
		
		YRate = height / mDefaultHeight;
		
		// Sorts fonts by ascending minimum height, so the loop below ends on the largest threshold
		// not above the screen height. With thresholds 480, 768 and 1080 and a height of 900, the
		// 768 font is chosen.
		mFonts.Sort((FontElement _element, FontElement _fontElement) =>
			{
				return _element.mScrenHeight.CompareTo(_fontElement.mScrenHeight);
			});
		
		foreach (FontElement fontElement in mFonts)
		{
			if (fontElement.mScrenHeight <= height)
			{
				CurrentFont = fontElement.mFont;
			}
		}

        // The analytics session starts only when the static option allows it. Otherwise mFlurry
        // stays null, and each later use checks for that.
        if (OptionsManager.NeedFlurry)
        {
            mFlurry = FlurryAgent.Instance;
            mFlurry.onStartSession();
        }

        mCurEpisode = 0;
		mLevelsCount = 0;

        // парсим данные уровеней
        mLevels = LevelSetParser.GetLevelSet("Xml/Levels"); 
		
		// Totals the number of levels across all episodes.
		foreach (Episode ep in mLevels.Episodes)
		{
			mLevelsCount += ep.Levels.Count;
		}

        // свой менеджер для уровней
        mLevelManager = GetComponent<LevelManager>();

        // The constructor also sets ProfileManager.Instance, which the screen handlers below use
        // to reach this same manager.
        mProfileManager = new ProfileManager();

        // загрузка всех записанных игроков
        mProfileManager.LoadAllProfiles();

        mOptionsManager = new OptionsManager();
        mOptionsManager.LoadOptions();


        SocialManager.Start();

        // СТАРТ С ЛОГОТИПОВ
        GameScreenData screenData = new GameScreenData();

        // The logo sequence starts at number 1; the LogoScreen branch of OnScreenDone advances it.
        screenData.TryAddData<string>("logoName", "Zalrizo");
        screenData.TryAddData<int>("number", 1);

        ShowScreen<LogoScreen>(screenData);

        SoundSystem.Instance.SetCamera(mCameraObject);
		
		mCameraObject.GetComponent<GameCamera>().Init();
    }
	
	void Awake()
	{
		// Registers the three age-verification handlers below by passing the object name and
		// method names as strings. These strings must match the handler names in this class.
		Terms.registerForTermsNotification(Terms.AgeVerificationCallbackIdentifier.CRITERIAMET, "Core", "OnAgeVerificationCriteriaMet");
		Terms.registerForTermsNotification(Terms.AgeVerificationCallbackIdentifier.CRITERIANOTMET, "Core", "OnAgeVerificationCriteriaNotMet");
		Terms.registerForTermsNotification(Terms.AgeVerificationCallbackIdentifier.PENDINGDIALOGDISPLAY, "Core", "OnAgeVerificationPendingDialogDisplay");
	}
	
	// age verification
	void OnAgeVerificationCriteriaMet(string message)
	{
		Debug.Log("[TermsTestMenu] OnAgeVerificationCriteriaMet message received");
	}
	
	void OnAgeVerificationCriteriaNotMet(string message)
	{
		Debug.Log("[TermsTestMenu] OnAgeVerificationCriteriaNotMet message received");
	}
	
	/// <summary>
	/// Only this callback acts, by opening the terms UI; the other two only log.
	/// </summary>
	void OnAgeVerificationPendingDialogDisplay(string message)
	{
		Debug.Log("[TermsTestMenu] OnAgeVerificationPendingDialogDisplay message received");
		Terms.showTermsUI();
	}

    /// <summary>
    /// Pausing ends the analytics session and closes the terms session; resuming starts a new
    /// analytics session. Both happen only when analytics is on. SocialManager.TrySyncGC is called
    /// on every resume, whether analytics is on or not.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
		if (mFlurry != null)
		{
        	if (pause)
        	{
			 	Terms.closeTermsSession();
                mFlurry.onEndSession();
            }
            else
            {
                mFlurry.onStartSession();
            }
        }
		
		if (!pause)
		{
			SocialManager.TrySyncGC();
		}
    }


    /// <summary>
    /// Replaces the current screen with a new component of type T on this object. A null data bag
    /// is rejected, and the current screen stays. The old screen has its handlers cleared and is
    /// uninitialised before it is destroyed. The new screen is subscribed to OnScreenDone before
    /// SetData hands it the data.
    /// </summary>
    public void ShowScreen<T>(GameScreenData _screenData) where T : BaseGameScreen
    {
        if (_screenData == null)
        {
            Debug.LogError("Try to ShowScreen with null GameScreenData");
            return;
        }

        if (mCurGameScreen != null)
        {
            mCurGameScreen.ClearHandlers();
            mCurGameScreen.UninitScreen();

            // Unity's Destroy removes the component at the end of the frame, so the field is
            // cleared at once instead.
            Destroy(mCurGameScreen);
            mCurGameScreen = null;
        }

        mLastScreenData = _screenData;

        mCurGameScreen = gameObject.AddComponent<T>();
        mCurGameScreen.AddScreenDoneHandler(OnScreenDone);
        // The bag passed in is handed on as is, so keys added in OnScreenDone before this call
        // reach the new screen.
        mCurGameScreen.SetData(mLastScreenData, new GameObject[0]);
    }

    /// <summary>
    /// Loads the main_menu scene through the level manager, then shows the loading screen. _screen
    /// is the id that decides which menu screen follows loading; for example, select_level leads to
    /// LevelsScreen.
    /// </summary>
    void LoadStartScreen(GameScreenData _screenData, string _screen)
    {
        mLevelManager.LoadLevel("main_menu");
        BeginLoading(_screenData, _screen);
    }

    /// <summary>
    /// Shows the LoadingScreen with the level manager and target scene id in the data. When loading
    /// finishes, OnScreenDone reads scene_id back to choose the next screen. The callers here start
    /// the scene load on the level manager before calling this.
    /// </summary>
    void BeginLoading(GameScreenData _screenData, string _sceneId)
    {
        // загружаем менеджер уровней, чтобы после конца загрузки мы могли заставить его показать нужный нам уровень
        _screenData.AddData<LevelManager>("level_manager", mLevelManager);
        _screenData.AddData<string>("scene_id", _sceneId);
        ShowScreen<LoadingScreen>(_screenData);

        // Music stops when the target is the menu or when the currently loaded scene is the menu.
        if (_sceneId == "main_menu" || (Application.loadedLevelName == "main_menu"))
        {
            SoundSystem.Instance.StopAllMusic();
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Scores a finished level: 100 base points, 60 points per ravel below 21, and one point per
    /// second under 300, with each part floored at zero. For example, 5 ravels in 40 seconds gives
    /// (21 - 5) * 60 = 960 plus 300 - 40 = 260, a total of 1320, which GetStarsCount rates at 2
    /// stars. 25 ravels in 400 seconds gives only 100.
    /// </summary>
    private int GetLevelScore(int _ravelsCount, int _totalSeconds, out int _ballScore, out int _timeScore)
    {

        _ballScore = (21 - _ravelsCount) * 60;
        if (_ballScore < 0)
            _ballScore = 0;

        _timeScore = 300 - _totalSeconds;
        if (_timeScore < 0)
            _timeScore = 0;

        return 100 + _ballScore + _timeScore;
    }

    /// <summary>
    /// Временный обработчик для сообщений со сцен.
    /// В идеале каждый экран должен сам определять следующий экран.
    /// </summary>
    /// <param name="_screenData">Данные, переданные завершившимся экраном</param>
    void OnScreenDone(GameScreenData _screenData)
    {
        if (mCurGameScreen is StartScreen)
        {
            StartScreenDone(_screenData);
        }
        else if (mCurGameScreen is OptionsScreen)
        {
            OptionsScreenDone(_screenData);
        }
        else if (mCurGameScreen is EULAScreen)
        {
            // при нажатии Back пусть просто закрывается
            ShowScreen<OptionsScreen>(_screenData);
        }
        else if (mCurGameScreen is CreditsScreen)
        {
            ShowScreen<StartScreen>(_screenData);
        }
        else if (mCurGameScreen is LoadingScreen)
        {
            // Any scene id that does not match one of the four menu ids is treated as a level
            // scene. The current level is then attached, and GameScreen is shown.
            string sceneId = _screenData.TryGetData<string>("scene_id");
            if (sceneId == "main_menu")
            {
                SoundSystem.Instance.PlayMusic("cat_f");
                ShowScreen<StartScreen>(_screenData);
            }
            else if (sceneId == "select_level")
            {
                SoundSystem.Instance.PlayMusic("cat_f");
                ShowScreen<LevelsScreen>(_screenData);
            }
            else if (sceneId == "EpisodeScreen")
            {
                SoundSystem.Instance.PlayMusic("cat_f");
                ShowScreen<EpisodeScreen>(_screenData);
            }
            else if (sceneId == "CreditsScreen")
            {
                SoundSystem.Instance.PlayMusic("cat_f");
                ShowScreen<CreditsScreen>(_screenData);
            }
            else
            {
                _screenData.AddData<OneLevel>("level", mCurLevel);
                ShowScreen<GameScreen>(_screenData);
            }
        }
        else if (mCurGameScreen is GameScreen)
        {
            GameScreenDone(_screenData);
        }
        else if (mCurGameScreen is LogoScreen)
        {
            // Logo counter: 1 shows the second logo with the counter raised to 2, and 2 loads the
            // main menu. Any other value leaves the current screen in place.
            int counter = _screenData.TryGetData<int>("number");
            switch (counter)
            {
                case 1: // first logo splash and next to 2nd
                    _screenData.AddData<string>("logoName", "SylaRia");
                    _screenData.AddData<int>("number", ++counter);

                    ShowScreen<LogoScreen>(_screenData);
                    break;

                case 2:
                    LoadStartScreen(_screenData, "main_menu");
                    break;
            }
        }
        else if (mCurGameScreen is EpisodeScreen)
        {
			// A null result from the episode screen returns to the start screen with a fresh data
			// bag.
			if (_screenData == null)
			{
				ShowScreen<StartScreen>(new GameScreenData());
				return;
			}
			
            mCurEpisode = _screenData.TryGetData<int>("curEpisode");
            ShowScreen<LevelsScreen>(_screenData);
        }
        else if (mCurGameScreen is LevelsScreen)
        {
            // Back returns to the episode screen, with the current episode passed as both current
            // and previous.
            bool backPressed = _screenData.TryGetData<bool>("backButton");
            if (backPressed)
            {
                _screenData.AddData<LevelsSet>("Episodes", mLevels);
                _screenData.AddData<int>("curEpisode", mCurEpisode);
                _screenData.AddData<int>("prevEpisode", mCurEpisode);

                ShowScreen<EpisodeScreen>(_screenData);
            }
            else
            {
                // получение сообщения из меню выбора уровней - о выбранном уровне
                mCurLevel = _screenData.TryGetData<OneLevel>("selected_level");

                // Zero-based position of the chosen level within its episode, used only for the
                // analytics label. Episode 0 with index 2 is logged as 1-3.
                int index = mLevels.Episodes[mCurEpisode].Levels.IndexOf(mCurLevel);

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("Level", string.Format("{0}-{1}", mCurEpisode + 1, index + 1));
                if (mFlurry != null)
                {
                    mFlurry.logEvent("Start Level", parameters);
                }
                
                mLevelManager.LoadLevel(mCurLevel.SceneId);
                BeginLoading(_screenData, mCurLevel.SceneId);
            }
        }
        else if (mCurGameScreen is LevelResultScreen)
        {
            LevelResultScreenDone(_screenData);
        }
        else if (mCurGameScreen is FinalResultScreen)
        {
            FinalResultScreenDone(_screenData);
		}
		else if (mCurGameScreen is ComicsScreen)
		{
            // After the comics screen, the episode screen opens at episode 0 with a fresh data
            // bag.
            _screenData = new GameScreenData();

            _screenData.AddData<LevelsSet>("Episodes", mLevels);
            _screenData.AddData<int>("curEpisode", 0);
            _screenData.AddData<int>("prevEpisode", 0);

            ShowScreen<EpisodeScreen>(_screenData);
		}
    }


    void FinalResultScreenDone(GameScreenData _screenData)
    {
        LoadStartScreen(_screenData, "main_menu");
    }

    /// <summary>
    /// Handles the three outcomes of a finished level: replay it, go to its episode's level list,
    /// or go on to the next level. Each of these paths ends in BeginLoading.
    /// </summary>
    void LevelResultScreenDone(GameScreenData _screenData)
    {
        bool replay = _screenData.TryGetData<bool>("replay");
        bool showLevels = _screenData.TryGetData<bool>("levels");

        // снова загружаем только что пройденный уровень
        if (replay)
        {
            // залогируем реплей
            int index = mLevels.Episodes[mCurEpisode].Levels.IndexOf(mCurLevel);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("Level", string.Format("{0}-{1}", mCurEpisode + 1, index + 1));
            if (mFlurry != null)
            {
                mFlurry.logEvent("Replay Level", parameters);
            }
			
			// A replay reloads the current scene and returns before UnloadCurLevel below runs.
			mLevelManager.ReloadLevel(mCurLevel.SceneId);
			BeginLoading(_screenData, mCurLevel.SceneId);
			return;
        }

        // загрузка уровней какого-то эпизода
		mLevelManager.UnloadCurLevel();
        // The level list is reached through the main_menu scene, with the current episode
        // attached.
        if (showLevels)
        {
            _screenData.AddData<Episode>("episode", mLevels.Episodes[mCurEpisode]);
            _screenData.AddData<int>("curEpisode", mCurEpisode);
            LoadStartScreen(_screenData, "select_level");
            return;
        }

        // загрузка следующего уровня
        mCurLevel = mCurLevel.NextLevel;
        if (mCurLevel == null)
        {
            mCurEpisode++;
            // Past the last episode, the player stays on the last one and sees the episode screen.
            if (mCurEpisode >= mLevels.Episodes.Count)
            {
                // выбор эпизода после окончания игры
                mCurEpisode = mLevels.Episodes.Count - 1;

                _screenData.AddData<LevelsSet>("Episodes", mLevels);
                _screenData.AddData<int>("curEpisode", mCurEpisode);
                _screenData.AddData<int>("prevEpisode", mCurEpisode);
                LoadStartScreen(_screenData, "EpisodeScreen");
            }
            else
            {
                // The episode just finished, passed on as prevEpisode.
                int prevEp = mCurEpisode - 1;
                // проверка, достаточно ли звезд набрал игрок для просмотра след. уровня
                int need = mLevels.Episodes[mCurEpisode].NeedToOpen;
                // Stars are counted over all episodes. If they fall short of the new episode's
                // requirement, the player goes back to the finished episode. For example,
                // finishing episode 0 with 24 stars when episode 1 needs 30 gives curEpisode 0 and
                // prevEpisode 0.
                int starsCount = ProfileManager.Instance.GetCurProfile().GetCurStars(0, mLevels.Episodes.Count);

                if (need > starsCount)
                {
                    mCurEpisode--;
                }

                _screenData.AddData<LevelsSet>("Episodes", mLevels);
                _screenData.AddData<int>("curEpisode", mCurEpisode);
                _screenData.AddData<int>("prevEpisode", prevEp);

                LoadStartScreen(_screenData, "EpisodeScreen");
            }
        }
        else
        {
            // Next level in the same episode: it is logged as a level start and loaded.
            int index = mLevels.Episodes[mCurEpisode].Levels.IndexOf(mCurLevel);
			
			Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("Level", string.Format("{0}-{1}", mCurEpisode + 1, index + 1));
            if (mFlurry != null)
            {
                mFlurry.logEvent("Start Level", parameters);
            }
          
            mLevelManager.LoadLevel(mCurLevel.SceneId);
            BeginLoading(_screenData, mCurLevel.SceneId);
        }
    }
	
    /// <summary>
    /// Selections other than Back and EULA are ignored, leaving the options screen in place.
    /// </summary>
    void OptionsScreenDone(GameScreenData _screenData)
    {
        string selection = _screenData.TryGetData<string>("selection");
        if (selection == "Back")
        {
            ShowScreen<StartScreen>(_screenData);
        }
        else if (selection == "EULA")
        {
            ShowScreen<EULAScreen>(_screenData);
        }
    }

    /// <summary>
    /// Returns on a null selection; an unknown selection matches no case and does nothing.
    /// </summary>
    void StartScreenDone(GameScreenData _screenData)
    {
        string selection = _screenData.TryGetData<string>("selection");
        if (selection == null)
            return;

        switch (selection)
        {
            case "Play":
				_screenData = new GameScreenData();
				// A player with no finished level in episode 0 sees the comics first. Others
				// resume at the profile's last episode.
				if (ProfileManager.Instance.GetCurProfile().GetDoneLevels(0).Count == 0)
				{
					ShowScreen<ComicsScreen>(_screenData);
				}
				else
				{
                	mCurEpisode = ProfileManager.Instance.GetCurProfile().mLastEpisode;
                	_screenData.AddData<LevelsSet>("Episodes", mLevels);
                	_screenData.AddData<int>("curEpisode", mCurEpisode);

                	ShowScreen<EpisodeScreen>(_screenData);
				}
                break;
			case "Options":
                ShowScreen<OptionsScreen>(new GameScreenData());
                break;
			case "Credits":
				{
					mAchievementManager.AchievementDone("com.zalrizo.wakethecat.curiosity");
					ShowScreen<CreditsScreen>(new GameScreenData());
				}
				break;
        }
    }
	
	/// <summary>
	/// Serializable so the list can be filled in the Unity inspector. Each entry pairs a font with
	/// the minimum screen height it is chosen for.
	/// </summary>
	[Serializable]
	public class FontElement
	{
		public int mScrenHeight;
		public Font mFont;
	}
}
