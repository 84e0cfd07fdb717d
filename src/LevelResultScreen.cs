/*
 * Shows the result of one finished level and counts its score up on screen. SetData reads the
 * level name, ravel count, time, bonuses, score, record flag and the level and star totals. Start
 * fills the fixed labels, then finds and hides the star, progress and record panels. Update counts
 * the score up over about two seconds, widening the progress bar and revealing each star as its
 * threshold is passed, and then shows the record panel. The first Update also checks whether every
 * level is done or perfected. Each button and Escape write the "replay" and "levels" flags before
 * closing.
 */
using UnityEngine;
using System;


/// <summary>
/// Экран мигающего с очками результата.
/// </summary>
public class LevelResultScreen : BaseGameScreen
{
	/// <summary>
	/// The "resultScore" label, rewritten on each frame of the count-up.
	/// </summary>
	private GuiNumbers mScore;
	private float      mFinalScore;
	/// <summary>
	/// mCurScore is the amount still to count, and mFinalScore is the amount shown. Each step moves
	/// score from the first to the second.
	/// </summary>
	private float      mCurScore;
	private float      mSpeed;
	private int        mRavelsCount;
	private string     mCurLevel;
	
	private int        mTimeScore;
	private int		   mBallScore;
	private bool       mNewRecord;
		 
	private TimeSpan   mLevelTime;
	private GuiPanel   mProgressPanel;
	private GuiPanel   mStarPanel1;
	private GuiPanel   mStarPanel2;
	private GuiPanel   mStarPanel3;
	private GuiPanel   mNewRecordPanel;
	private OkDialog   mOkDialog;

	//текущие характеристики прогресс-бара
	private float      mMaxProgress;
	/// <summary>
	/// Bar widths for the three star segments, separated by gaps of 10 units.
	/// </summary>
	private float  	 mStar1ProgressBegin;
	private float      mStar1ProgressEnd;
	private float   	 mStar2ProgressBegin;
	private float   	 mStar2ProgressEnd;
	private float   	 mStar3ProgressBegin;
	private float      mStar3ProgressEnd;
			
	private int mLevelsCount;
	private int mStarsCount;

	/// <summary>
	/// Makes the completion checks in Update run once, on the first frame.
	/// </summary>
	private bool mNeedCheck;
	
	private GameManager mGameManager;
	
	public LevelResultScreen()
	{
		mPrefabId = "Prefabs/GUI/Screens/LevelResult";
	}
	
	/// <summary>
	/// Установка полей экрана.
	/// </summary>
	/// <param name="_data">
	/// дата <see cref="GameScreenData"/>
	/// </param>
	/// <param name="_screens"> 
	/// Сцена экранов <see cref="GameObject[]"/>
	/// </param>
	public override void SetData( GameScreenData _data, GameObject[] _screens )
	{
		base.SetData( _data, _screens );
		
		mScreenData = new GameScreenData();
		mCurLevel = Data.TryGetData<string>( "curLevel" );
		mRavelsCount = Data.TryGetData<int>( "ravelsCount" );
		mLevelTime = Data.TryGetData<TimeSpan>( "time" );
		mBallScore = Data.TryGetData<int>( "ballBonus" );
		mTimeScore = Data.TryGetData<int>( "timeBonus" );
		mCurScore = Data.TryGetData<int>( "score" );
		mNewRecord = Data.TryGetData<bool>("newRecord");

		mLevelsCount = Data.TryGetData<int>("levelsCount");
		mStarsCount = Data.TryGetData<int>("starsCount");
	}
	
	/// <summary>
	/// Start вызывается перед первым Update
	/// </summary>
	public void Start()
	{
		base.Start();
		// scores per sec
		mSpeed = mCurScore / 2f;
		
		GuiNumbers[] numbers = mCurrentObject.GetComponentsInChildren<GuiNumbers>();
		foreach( GuiNumbers number in numbers )
		{
			if ( number.name == "ballResult" )
			{
				number.mText = string.Empty + mRavelsCount;
			}
			else if ( number.name == "levelNumber" )
			{
				number.mText = mCurLevel;
			}
			else if ( number.name == "resultScore" )
			{
				mScore = number;
			}
			else if ( number.name == "resultTime" )
			{
				// mText holds the format string itself: {0} is whole minutes, {1} the seconds
				// within the minute, and {2} the total seconds. For 125 s these are 2, 5 and 125.
				number.mText = string.Format( number.mText, ((int)mLevelTime.TotalMinutes), mLevelTime.Seconds , (int)mLevelTime.TotalSeconds );
			}
			else if ( number.name == "ballScore" )
			{
				number.mText = string.Empty + mBallScore;
			}
			else if ( number.name == "timeScore" )
			{
				number.mText = string.Empty + mTimeScore;
			}
			
			// Runs for every GuiNumbers child, including those no branch matched.
			number.Resize();
		}
		
		GuiPanel[] panels = mCurrentObject.GetComponentsInChildren<GuiPanel>();
		foreach ( GuiPanel panel in panels )
		{
			if ( panel.name == "star1" )
			{
				mStarPanel1 = panel;
			}
			else if ( panel.name == "star2" )
			{
				mStarPanel2 = panel;
			}
			else if ( panel.name == "star3" )
			{
				mStarPanel3 = panel;
			}
			else 
			if ( panel.name == "Progress" )
			{
				mProgressPanel = panel;
			}
			else if ( panel.name == "newRecord" )
			{
				mNewRecordPanel = panel;
			}
		}
		
		// Bar layout: segment one spans 0–108, segment two 118–226 and segment three 236–346.
		mMaxProgress = 346;
		mStar1ProgressBegin = 0;
		mStar1ProgressEnd = 108;
		mStar2ProgressBegin = 118;
		mStar2ProgressEnd = 226;
		mStar3ProgressBegin = 236;
		mStar3ProgressEnd = mMaxProgress;
		
		// Caps the bar for scores below the third threshold, rounded down to whole hundreds. If
		// mStarScores3 were 3000, a score of 1550 gives Floor(15.5)/30 = 0.5 and a cap of 173.
		mMaxProgress *= mCurScore >= Core.mStarScores3 ?
								1f :
								Mathf.Floor( mCurScore / 100f ) / ( Core.mStarScores3 / 100f );

		mStarPanel3.gameObject.active = false;
		mStarPanel2.gameObject.active = false;
		mStarPanel1.gameObject.active = false;
		mNewRecordPanel.gameObject.active = false;
		
		mOkDialog = mCurrentObject.GetComponentInChildren<OkDialog>();

		mNeedCheck = true;

		mGameManager = FindObjectOfType( typeof(GameManager) ) as GameManager;
		if( mGameManager == null )
		{
			Debug.LogError( "No GameManager in level" );
			return;
		}
	}
	
	// Update is called once per frame
	public void Update()
	{
		base.Update();
		
		if ( mNeedCheck )
		{
			mNeedCheck = false;

			// Perfected means three stars per level. In that case both the game-done and perfect
			// marks are set.
			if( !ProfileManager.Instance.PerfectWasDone &&
				mStarsCount == mLevelsCount * 3 )
			{
				ProfileManager.Instance.GameDone();
				ProfileManager.Instance.PerfectDone();
			
				mOkDialog.SetData("You have perfected every level! There are more levels coming soon, so keep an eye out for them!");
				mOkDialog.SetActive(true);
			}		
			
			// Completed means the done-level count reaches the level total. This is skipped once
			// GameWasDone is set.
			if( !ProfileManager.Instance.GameWasDone &&
				ProfileManager.Instance.GetCurProfile().GetDoneLevelsCount() >= mLevelsCount )
			{
				ProfileManager.Instance.GameDone();
			
				mOkDialog.SetData("You have completed all the available levels! Why not revisit them and try to get three stars in each one?");
				mOkDialog.SetActive(true);
			}
		}
		
		if ( mCurScore > 0 )
		{
			// The scores sound is restarted whenever it stops, for as long as the count runs.
			if ( !SoundSystem.Instance.IsPlaying( "ScoresSound" ) )
			{
				SoundSystem.Instance.PlaySound( "ScoresSound" );
			}

			float step = mSpeed * Time.deltaTime;
			// The last step is cut to what remains, so mCurScore lands on exactly 0 and the count
			// stops.
			if ( ( mCurScore - step ) < 0f )
			{
				step = mCurScore;
			}
			
			mFinalScore += step;
			mCurScore -= step;
			
			mScore.mText = Mathf.RoundToInt(mFinalScore).ToString();
			mScore.Resize();
			
			// Each segment maps its score band linearly onto its own width range. If the
			// thresholds were 1000, 2000 and 3000, a shown score of 1500 gives 118 + 0.5 × 108 =
			// 172. At or past the third threshold no branch runs, and the width keeps its last
			// value.
			if ( mFinalScore < Core.mStarScores1 )
			{
				mProgressPanel.mGuiRect.width = mFinalScore / Core.mStarScores1 * ( mStar1ProgressEnd - mStar1ProgressBegin);
			}
			else if ( mFinalScore >= Core.mStarScores1 && mFinalScore < Core.mStarScores2 )
			{
				mProgressPanel.mGuiRect.width = mStar2ProgressBegin + (mFinalScore - Core.mStarScores1 ) / ( Core.mStarScores2 - Core.mStarScores1 ) * ( mStar2ProgressEnd - mStar2ProgressBegin );
			}
			else if ( mFinalScore >= Core.mStarScores2 && mFinalScore < Core.mStarScores3 )
			{
				mProgressPanel.mGuiRect.width = mStar3ProgressBegin + (mFinalScore - Core.mStarScores2 ) / ( Core.mStarScores3 - Core.mStarScores2 ) * ( mStar3ProgressEnd - mStar3ProgressBegin );
			}

			//корректируем чтобы генерировался ток максимальный прогресс-бар
			if ( mProgressPanel.mGuiRect.width > mMaxProgress )
				mProgressPanel.mGuiRect.width = mMaxProgress;

			
			// Each star turns on once, with sound and animation. The active check stops the effect
			// from repeating on later frames.
			bool state = mFinalScore >= Core.mStarScores1;
			if ( state && !mStarPanel1.gameObject.active )
			{
				SoundSystem.Instance.PlaySound( "Star", false );
				mStarPanel1.gameObject.active = state;
				mStarPanel1.gameObject.animation.Play();
			}
			
			state = mFinalScore >= Core.mStarScores2;
			if ( state && !mStarPanel2.gameObject.active )
			{
				SoundSystem.Instance.PlaySound( "Star", false );
				mStarPanel2.gameObject.active = state;
				mStarPanel2.gameObject.animation.Play();
			}
			
			state = mFinalScore >= Core.mStarScores3;
			if ( state && !mStarPanel3.gameObject.active )
			{
				SoundSystem.Instance.PlaySound( "Star", false );
				mStarPanel3.gameObject.active = state;
				mStarPanel3.gameObject.animation.Play();
			}
		}
		else
		if ( mNewRecord && !mNewRecordPanel.gameObject.active )
		{
			mNewRecordPanel.gameObject.active = true;
			SoundSystem.Instance.PlaySound( "HiScores" );
		}
	}
	
	/// <summary>
	/// Escape leaves the same way "next" does.
	/// </summary>
	public override void OnEscape()
	{
		base.OnEscape();
		mScreenData.AddData( "replay", false );
		mScreenData.AddData( "levels", false );
		CloseScreen();
	}
	
	/// <summary>
	/// Нажатие кнопок.
	/// </summary>
	/// <param name="_buttonId">
	///  ид кнопки <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// обработано? <see cref="bool"/>
	/// </returns>
	public override bool OnClick( string _buttonId )
	{
		switch( _buttonId )
		{
		case "next":
			mScreenData.AddData( "replay", false );
			mScreenData.AddData( "levels", false );
			CloseScreen();
			break;
		// Replay also has the GameManager replay the level before the screen closes.
		case "replay":
			mScreenData.AddData( "replay", true );
			mScreenData.AddData( "levels", false );
			if( mGameManager != null )
			{
				mGameManager.BroadcastMessage( "OnLevelReplay", SendMessageOptions.DontRequireReceiver );
			    mGameManager.Replay();
			}
			CloseScreen();
			break;
		case "levelsSelect":
			mScreenData.AddData( "replay", false );
			mScreenData.AddData( "levels", true );
			CloseScreen();
			break;
		default:
			return false;
		}
		
		return true;
	}
}
