/*
 * Runs the in-level HUD. It hooks itself to the scene's GameManager, mirrors the used-ravel count,
 * opens and closes the pause menu, drives the hint button and reports how the level ended. SetData
 * must run first, because it creates mScreenData with the quit, changeLevel, skip and restart
 * flags set to false. OnLevelDone and the button handlers then write their entries before
 * CloseScreen, which broadcasts OnLevelEnd. The hint button moves through NONE, ACTIVE and HIDED.
 * An hourly free-hint timer gates it unless the timer unlock was bought, and a purchase locks the
 * buttons. The reported level time leaves out both menu pauses and purchase waits.
 */
using UnityEngine;
using System;





/// <summary>
/// Экран игры. 
/// </summary>
public class GameScreen : BaseGameScreen
{
	/// <summary>
	/// The hint lifecycle for this screen's level. It stays NONE until a hint is first shown, then
	/// ACTIVE and HIDED alternate on each press. Nothing here sets it back to NONE.
	/// </summary>
	private enum HintState
	{
		NONE,
		ACTIVE,
		HIDED,
	}

	private GameManager mGameManager;
	private GuiPanel    mMenu;
	private GuiPanel	mHintHelp;
	
	private bool        mMenuActive;
	private bool		mHintHelpActive;
	
	/// <summary>
	/// Set in Start and Update. Update rewrites the label only when the GameManager's count differs
	/// from this cached value.
	/// </summary>
	private GuiNumbers mRavelsCountLabel;
	private int        mLastRavelsCount;
	/// <summary>
	/// Taken just before OnLevelBegin is broadcast. OnLevelDone measures the level time from it.
	/// </summary>
	private DateTime   mStartTime;
	private YesNoDialog mYesNoDialog;
	private OkDialog mOkDialog;
	
	private GuiButton mHintButton;
	private HintState mHintState;
	
	private Texture mHintNorm;
	private Texture mHintPressed;
	private Texture mHintUsedNorm;
	private Texture mHintUsedPressed;
	private Texture mHintHideNorm;
	private Texture mHintHidePressed;
	private Texture mHintTimerNorm;
	private Texture mHintTimerPressed;
	private Texture mNoNorm;
	private Texture mNoPressed;
	private Texture mWaitNorm;
	private Texture mWaitPressed;

	private AppStoreConnectionDialog mConnectionDialog;
	
	/// <summary>
	/// While this is true, OnClick ignores every button. It is set when a timer-unlock purchase
	/// starts and cleared in OnOperationComplete.
	/// </summary>
	private bool     mLockGUI;
	private DateTime mStartLockTime;	
	/// <summary>
	/// The length of the purchase wait, subtracted from the level time. OnOperationComplete assigns
	/// it rather than adding to it.
	/// </summary>
	private TimeSpan mLockTime;
	
	private DateTime mPauseStart;
	/// <summary>
	/// The sum of every menu pause in this level. SwitchMenu adds to it each time the menu closes.
	/// </summary>
	private TimeSpan mPauseTime = new TimeSpan( 0 );
	/// <summary>
	/// True from the moment the menu opens until its open animation stops. At that point Update
	/// sets Time.timeScale to 0, and SwitchMenu ignores calls until then.
	/// </summary>
	private bool	 mMenuActivated;
	
	public GameScreen()
	{
		mPrefabId = "Prefabs/GUI/Screens/GameScreen";
	}	
	
	/// <summary>
	/// Установка полей экрана.
	/// </summary>
	/// <param name="_data">
	/// Входные данные.
	/// <see cref="GameScreenData"/>
	/// </param>
	/// <param name="_screens"></param>
	public override void SetData( GameScreenData _data, GameObject[] _screens )
	{
		base.SetData( _data, _screens );
		
		// A fresh result container replaces the one from base.SetData. All four flags start false,
		// and each closing button handler sets the one that applies to true.
		mScreenData = new GameScreenData();
		// при уничтожении экрана, проверять есть данные о результате игры, если нету - то 
		// был запрос на выходи
		mScreenData.AddData( "quit", false );
		mScreenData.AddData( "changeLevel", false );
		mScreenData.AddData( "skip", false );
		mScreenData.AddData("restart", false);
		
	}
	
	// Use this for initialization
	public void Start()
	{
		base.Start();
		
		// Without a GameManager the rest of Start is skipped, so no callbacks, widgets or hint
		// textures are set up.
		mGameManager = FindObjectOfType( typeof(GameManager) ) as GameManager;
		if( mGameManager == null )
		{
			Debug.LogError( "No GameManager in level" );
			return;
		}
		
		// Normal and pressed textures for the hint button's four looks: free hint, used, hide, and
		// waiting on the timer. InitHintGUI chooses among them.
		mHintNorm = Resources.Load("GUI/hint1") as Texture;
		mHintPressed = Resources.Load("GUI/hint1_pressed") as Texture;
		mHintUsedNorm = Resources.Load("GUI/hint2") as Texture;
		mHintUsedPressed = Resources.Load("GUI/hint2_pressed") as Texture;
		mHintHideNorm = Resources.Load("GUI/hint3") as Texture;
		mHintHidePressed = Resources.Load("GUI/hint3_pressed") as Texture;
		mHintTimerNorm = Resources.Load("GUI/hint4") as Texture;
		mHintTimerPressed = Resources.Load("GUI/hint4_pressed") as Texture;

		// Alternative textures for the dialog's "no" button. The plain No look goes with the
		// free-hint offer, and the wait look goes with the timer purchase offer.
		mNoNorm = Resources.Load("GUI/No") as Texture;
		mNoPressed = Resources.Load("GUI/No_press") as Texture;
		mWaitNorm = Resources.Load("GUI/I_ll_ wait") as Texture;
		mWaitPressed = Resources.Load("GUI/I_ll_ wait_press") as Texture;		
		
		mRavelsCountLabel = mCurrentObject.transform.Find( "ravelsCount" ).gameObject.GetComponent<GuiNumbers>();
		if( mRavelsCountLabel == null )
		{
			Debug.LogError( "Can't find Ravel counter label Object on Level!" );
			return;
		}
		
		mHintButton = mCurrentObject.transform.Find( "hint" ).gameObject.GetComponent<GuiButton>();
		if( mHintButton == null )
		{
			Debug.LogError( "Can't find Hint button label Object on Level!" );
			return;
		}		
		
		// Set once the hint button is found, and cleared when the screen closes, so a timer unlock
		// purchase refreshes only a live hint button.
		InAppPurchase.Instance.mOnTimerUnlocked = OnUnlockHints;
		
		// устанавливаем
		mRavelsCountLabel.mText = string.Format( " {0}", mGameManager.UsedRavels );
		mRavelsCountLabel.Resize();
		mLastRavelsCount = mGameManager.UsedRavels;
		
		// These are plain assignments, so this screen replaces any earlier handler rather than
		// adding to it.
		mGameManager.mOnLevelDone = OnLevelDone;
        mGameManager.mOnShowHintHelp = OnHintHelp;
		
		mMenuActive = false;
		mMenu = mCurrentObject.transform.Find( "panel" ).gameObject.GetComponent<GuiPanel>();
		mMenu.gameObject.SetActiveRecursively( mMenuActive );

		mHintHelpActive = false;
		mHintHelp = mCurrentObject.transform.Find( "unlockHelp" ).gameObject.GetComponent<GuiPanel>();
		mHintHelp.SetEnabled( mHintHelpActive );
	
		mConnectionDialog = mCurrentObject.GetComponentInChildren<AppStoreConnectionDialog>();
		
		mYesNoDialog = mCurrentObject.transform.Find( "YesNoDialog" ).gameObject.GetComponent<YesNoDialog>();
		mOkDialog = mCurrentObject.GetComponentInChildren<OkDialog>();
		
		//посылаем мессадж для запуска игры
		mStartTime = DateTime.Now;
		
		// Sends OnLevelBegin to every script on the GameManager object and its children.
		// DontRequireReceiver keeps it from logging an error when no script handles it.
		mGameManager.BroadcastMessage( "OnLevelBegin", SendMessageOptions.DontRequireReceiver );
		
		InitHintGUI();
	}	
	
	/// <summary>
	/// If the application is paused while the menu is closed, the menu opens, so play stays halted
	/// on return. A menu that is already open stays open.
	/// </summary>
	public void OnApplicationPause( bool pause )
	{
		if( pause && !mMenuActive )
		{
			SwitchMenu();
		}
	}
	
	// Update is called once per frame
	public void Update()
	{
		base.Update();
		
		if( mGameManager != null )
		if( mLastRavelsCount != mGameManager.UsedRavels )
		{
			// устанавливаем
			mRavelsCountLabel.mText = string.Format( " {0}", mGameManager.UsedRavels );
			mRavelsCountLabel.Resize();
			mLastRavelsCount = mGameManager.UsedRavels;
		}
		
		// The menu's open animation plays first, and game time is frozen only after it stops.
		// SwitchMenu sets timeScale back to 1 on close.
		if( mMenuActivated && !mMenu.AnimationPlaying )
		{
			mMenuActivated = false;
			Time.timeScale = 0;
		}
	}
	
	public override void UninitScreen()
	{
		if( mGameManager!= null )
		{
			mGameManager = null;
		}
		// Drops the purchase callback so that a later timer unlock does not touch this screen's
		// hint button.
		InAppPurchase.Instance.mOnTimerUnlocked = null;
		
		base.UninitScreen();
	}
	
	/// <summary>
	/// Закрытие экрана
	/// </summary>
	protected override void CloseScreen()
	{
		// Отправляем
		mGameManager.BroadcastMessage( "OnLevelEnd", SendMessageOptions.DontRequireReceiver );
		
		// Every close path, including OnLevelDone and the level-changing buttons, sends OnLevelEnd
		// first.
		base.CloseScreen();
	}
	
	/// <summary>
	/// Handles the answer to the timer-unlock offer. On yes it shows the connection dialog, locks
	/// the buttons, pauses the game and starts the purchase. On either answer it unsubscribes
	/// itself, so a later use of the shared dialog does not call it.
	/// </summary>
	private void OnTimerUnlockButtonClick( bool _result )
	{
		if( _result )
		{
			if( mConnectionDialog != null )
				mConnectionDialog.SetActive( true );
			
			mLockGUI = true;
			mStartLockTime = DateTime.Now;
			mGameManager.Pause();
			
			// Subscribed before Buy, so a completion reported at any point after the request still
			// reaches OnOperationComplete.
			InAppPurchase.Instance.mOnOperationComplete += OnOperationComplete;
			InAppPurchase.Instance.Buy( OptionsManager.TimerUnlockedId );
		}
		
		mYesNoDialog.OnButtonClick -= OnTimerUnlockButtonClick;
	}
	
	/// <summary>
	/// Ends the purchase lock whatever the outcome. It records how long the lock lasted, unlocks
	/// the buttons, resumes the game, unsubscribes and hides the connection dialog.
	/// </summary>
	private void OnOperationComplete()
	{
		mLockTime = DateTime.Now - mStartLockTime;
		mLockGUI = false;
		mGameManager.Resume();
		
		InAppPurchase.Instance.mOnOperationComplete -= OnOperationComplete;
		
		if( mConnectionDialog != null )
			mConnectionDialog.SetActive( false );
	}
	
	/// <summary>
	/// Handles the answer to the free-hint offer. A yes in the NONE state shows the hint and
	/// switches the button to its hide look. The handler always unsubscribes itself.
	/// </summary>
	private void OnHintUseButtonClick( bool _result )
	{
		if( _result )
		{
			if ( mHintState == HintState.NONE )
			{
				mGameManager.ShowHint( mHintState == HintState.HIDED );
				
				// и состояние хинта
				mHintState = HintState.ACTIVE;
				
				// меняем нашу кнопку.
				InitHintGUI();
			}
		}
		
		mYesNoDialog.OnButtonClick -= OnHintUseButtonClick;
	}
	
	/// <summary>
	/// Закончен уровень.
	/// </summary>
	/// <param name="_win">
	/// Завершен успешно 
	/// <see cref="System.Boolean"/>
	/// </param>
	/// <param name="_ravelsCount">
	/// Количество ходов завершения
	/// <see cref="System.Int32"/>
	/// </param>
	private void OnLevelDone( bool _win, int _ravelsCount )
	{
		mScreenData.AddData( "win", _win );
		mScreenData.AddData( "ravelsCount", _ravelsCount );
		// находим разницу во времени
		mScreenData.AddData( "time", DateTime.Now - mStartTime - mPauseTime - mLockTime );
		
        CloseScreen();
	}
	
    /// <summary>
    /// Shows the unlock help panel once and ignores repeated requests while it is up.
    /// </summary>
    private void OnHintHelp()
    {
        if( mHintHelp == null || mHintHelpActive )
            return;

        mHintHelpActive = true;
        mHintHelp.SetEnabled( mHintHelpActive );
		mHintHelp.PlayAnimation( "UnlockHelpStart" );		
    }
	
	private void HideHintHelp()
	{
		if( mHintHelp == null || !mHintHelpActive )
            return;

		mHintHelp.PlayAnimation( "UnlockHelpEnd" );
		mHintHelpActive = false;
        mHintHelp.SetEnabled( mHintHelpActive );
	}
	
	public void OnGUI()
	{
		base.OnGUI();
		// Any mouse press anywhere dismisses the unlock help panel.
		if( Event.current.type == EventType.MouseDown )
			HideHintHelp();
	}
	
	/// <summary>
	/// Нажатие на кнопку Escape
	/// </summary>
	public override void OnEscape()
	{
		base.OnEscape();
		SwitchMenu();
	}
	
	// menu stuff/обработка событий кнопок.
	public override void OnMenu()
	{
		base.OnMenu();
		SwitchMenu();
	}
	
	/// <summary>
	/// Нажатия на кнопки.
	/// </summary>
	/// <param name="_buttonId">
	/// Идентификатор кнопки.
	/// <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// Нажатие обработано
	/// <see cref="bool"/>
	/// </returns>
	public override bool OnClick( string _buttonId )
	{
		// While a purchase is pending, returning false reports the click as unhandled.
		if( mLockGUI )
		{
			return false;
		}
		
		switch( _buttonId )
		{
			// replay - перезапустить уровень
		case "replay":
			// "replay" tells the GameManager to replay and then closes the screen with the restart
			// flag set. The "restart" button below resets the level in place and keeps the screen
			// open.
			mScreenData.AddData( "restart", true );
            if (mGameManager != null)
            {
                mGameManager.BroadcastMessage("OnLevelReplay", SendMessageOptions.DontRequireReceiver);
                mGameManager.Replay();
            }
            CloseScreen();
			break;
		case "restart":
			mGameManager.BroadcastMessage("OnLevelReset", SendMessageOptions.DontRequireReceiver);
			mGameManager.Reset();
			break;
		
		case "Menu":
		case "resume":
			SwitchMenu();
			break;
			
		case "levelSelect":
			mScreenData.AddData( "changeLevel", true );
			CloseScreen();
			break;
		case "skip": // Skip Level button wants to start new level
			mScreenData.AddData( "skip", true );
			CloseScreen();
			break;
		case "hint":
			OnHintPressed();
			break;
			
		default:
			return false;
		}
		
		return true;
	}
	
	private void OnUnlockHints()
	{
		InitHintGUI();
	}
	
	/// <summary>
	/// Decides what a hint press does from the free-hint timer, the timer unlock and mHintState,
	/// then refreshes the button texture.
	/// </summary>
	private void OnHintPressed()
	{
		// Seconds left until the hourly free hint, as InitHintGUI computes them. While they last,
		// the first press of a level tells the wait and offers the timer unlock; zero or less
		// means the free hint is available.
		int hintsTime = 3600 - (int)( DateTime.Now - new DateTime( 2012, 1, 1 ).AddSeconds( OptionsManager.Instance.mLastHintUseTime ) ).TotalSeconds;
		// Example: if the last hint use was 1000 s ago, hintsTime is 2600, shown as 43 min 20 sec.
		// At 3600 s or more it is zero or negative, and the else branch offers the free hint.
		if ( hintsTime > 0 )
		{
			// The wait message appears only for a press in the NONE state without the unlock. Once
			// the unlock is owned or a hint was shown, presses just toggle the hint.
			if( !OptionsManager.Instance.mTimerUnlocked && mHintState == HintState.NONE )
			{
				// Samsung builds show only an OK dialog with the wait and no purchase offer.
				if( OptionsManager.CurrentBuildType == OptionsManager.BuildType.SAMSUNG )
				{
					string message;
					// Splits the wait into whole minutes and leftover seconds. Below one minute,
					// only the seconds are shown.
					int tempInt = Mathf.FloorToInt( hintsTime / 60f );
					int tempInt2 = hintsTime - tempInt * 60;
					string price = InAppPurchase.Instance.GetIAPPrice( OptionsManager.TimerUnlockedId );
					if( tempInt > 0 )
					{
						message = string.Format( 
							"Your next hint will be available in {0} min {1} sec.",
							tempInt,
							tempInt2 );
					}
					else
					{
						message = string.Format(
							"Your next hint will be available in {0} sec.",
							tempInt2 );
					}
					
					mOkDialog.SetData( message );
					mOkDialog.SetActive( true );
				}
				else
				{
					string message;
					int tempInt = Mathf.FloorToInt( hintsTime / 60f );
					int tempInt2 = hintsTime - tempInt * 60;
					string price = InAppPurchase.Instance.GetIAPPrice( OptionsManager.TimerUnlockedId );
					if( tempInt > 0 )
					{
						message = string.Format( 
							"Your next hint will be available in {0} min {1} sec. Don't want to wait between hints? Removes the delay between hints for " + 
								price + "!",
							tempInt,
							tempInt2 );
					}
					else
					{
						message = string.Format(
							"Your next hint will be available in {0} sec. Don't want to wait between hints? Removes the delay between hints for " + 
								price + "!",
							tempInt2 );
					}
					
					// Here the dialog's "no" answer is shown as waiting. OnTimerUnlockButtonClick
					// removes this subscription once the player answers.
					mYesNoDialog.SetButton( "no", mWaitNorm, mWaitPressed );
					mYesNoDialog.OnButtonClick += OnTimerUnlockButtonClick;
					mYesNoDialog.SetData( message );
					mYesNoDialog.SetActive( true );
				}
			}
			else 
			if ( mHintState == HintState.NONE || mHintState == HintState.HIDED )
			{
				// ShowHint gets true when a hidden hint is shown again and false the first time.
				mGameManager.ShowHint( mHintState == HintState.HIDED );
				mHintState = HintState.ACTIVE;
			}
			else if ( mHintState == HintState.ACTIVE )
			{
				mGameManager.HideHint();
				mHintState = HintState.HIDED;
			}
		}
		else
		{
			// With the timer expired and no unlock, the free hint is confirmed through the dialog
			// first.
			if( !OptionsManager.Instance.mTimerUnlocked && mHintState == HintState.NONE )
			{
				string message = "You can request a hint for free once per hour. Use it now?";
								
				mYesNoDialog.SetButton( "no", mNoNorm, mNoPressed );
				mYesNoDialog.OnButtonClick += OnHintUseButtonClick;
				mYesNoDialog.SetData( message );
				mYesNoDialog.SetActive( true );
			}
			else 
			if ( mHintState == HintState.NONE || mHintState == HintState.HIDED )
			{
				mGameManager.ShowHint( mHintState == HintState.HIDED );
				mHintState = HintState.ACTIVE;
			}
			else if ( mHintState == HintState.ACTIVE )
			{
				mGameManager.HideHint();
				mHintState = HintState.HIDED;
			}
		}
		
		// Runs after every branch, including those that only open a dialog, so the texture matches
		// the current state and timer.
		InitHintGUI();
	}
	
	/// <summary>
	/// NONE uses the timer look while the hourly wait runs and the unlock is not owned, and the
	/// plain hint look otherwise. HIDED uses the used look, and ACTIVE uses the hide look.
	/// </summary>
	private void InitHintGUI()
	{
		 if ( mHintState == HintState.NONE )
            {
                int timer = 3600 - (int)( DateTime.Now - new DateTime( 2012, 1, 1 ).AddSeconds( OptionsManager.Instance.mLastHintUseTime ) ).TotalSeconds;
                if ( timer > 0 && !OptionsManager.Instance.mTimerUnlocked )
                {
                    mHintButton.SetTextures( mHintTimerNorm, mHintTimerPressed );
                }
                else
                {
                    mHintButton.SetTextures( mHintNorm, mHintPressed );
                }
            }
            else if ( mHintState == HintState.HIDED )
            {
                mHintButton.SetTextures( mHintUsedNorm, mHintUsedPressed );
            }
            else if ( mHintState == HintState.ACTIVE )
            {
                mHintButton.SetTextures( mHintHideNorm, mHintHidePressed );
            }
	}
	
	/// <summary>
	/// Переключение в режим меню. 
	/// </summary>
	private void SwitchMenu()
	{
		// Presses are ignored while the open animation runs, so the menu cannot close before
		// Update has frozen time.
		if( mMenuActivated )
			return;
		
		mMenuActive = !mMenuActive;
		mMenu.gameObject.SetActiveRecursively( mMenuActive );

        mGameManager.BroadcastMessage( "OnLevelPause", mMenuActive, SendMessageOptions.DontRequireReceiver );
 
		if( !mMenuActive )
		{
			// скорость - 1
			Time.timeScale = 1f;
			// Closing restores normal speed and adds this pause to the total that OnLevelDone
			// subtracts.
			mPauseTime += DateTime.Now - mPauseStart;
		}
		else
		{
			mMenu.PlayAnimation( "GameScreenAnim" );
			SoundSystem.Instance.PlaySound( mMenu.mShowSound );
	        mPauseStart = DateTime.Now;
			
			mMenuActivated = true;
		}
	}
}
