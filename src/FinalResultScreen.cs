using UnityEngine;
using System;


/// <summary>
/// Экран мигающего с очками результата.
/// </summary>
public class FinalResultScreen : BaseGameScreen
{
	private GuiLabel mScore;
	private GuiLabel mRavels;
	private GuiButton mNext;
	
	private float      mFinalScore;
	private float      mCurScore;
	private float      mSpeed;
	private float      mWaitTime = 3f;
	
	/// <summary>
	/// Конструктор
	/// </summary>
	public FinalResultScreen()
	{
		mPrefabId = "Prefabs/GUI/Screens/FinalResult";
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
		// The total counts up in Update from mFinalScore, which starts at 0.
		mCurScore = ProfileManager.Instance.GetCurProfile().CurScores;
	}
	
	/// <summary>
	/// Start вызывается перед первым Update
	/// </summary>
	public void Start()
	{
		base.Start();
		//scores per sec
		mSpeed = mCurScore / 3f;
		
		
		GuiLabel[] labels = mCurrentObject.GetComponentsInChildren<GuiLabel>();
		foreach( GuiLabel label in labels )
		{
			if( label.name == "ballResult" )
			{
				mRavels = label;
				mRavels.mText = "100500";
			}
			else if( label.name == "finalScore" )
			{
				mScore = label;
				mScore.mText = Mathf.RoundToInt(mFinalScore).ToString();
			}
		}
		
		GuiButton[] buttons = mCurrentObject.GetComponentsInChildren<GuiButton>();
		foreach ( GuiButton button in buttons )
		{
			if ( button.name == "next" )
			{
				mNext = button;
			}
		}
	}
	
	public void Update()
	{
		base.Update();
		
		// Holds the screen for 3 seconds before any count-up.
		if( mWaitTime > 0f )
		{
			mWaitTime -= Time.deltaTime;
			return;
		}
		
		if ( mCurScore > 0 )
		{
			float step = mSpeed * Time.deltaTime;
			if ( ( mCurScore - step ) < 0f )
				step = mCurScore;
			
			mFinalScore += step;
			mCurScore -= step;
			
			mScore.mText = Mathf.RoundToInt(mFinalScore).ToString();
			mRavels.mText = "100500";
		}
		
		// "next" (disabled in the prefab) is enabled once the count-up is over; a total of 0 has
		// nothing to count, so it is enabled as soon as the wait ends.
		if( mCurScore <= 0 )
			mNext.SetEnabled( true );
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
			mScreenData.AddData( "player_scores", ProfileManager.Instance.GetCurProfile().CurScores );
			CloseScreen();
			break;
		default:
			return false;
		}
		
		return true;
	}
	
	public override void OnEscape()
	{
		base.OnEscape();
		mScreenData.AddData( "player_scores", ProfileManager.Instance.GetCurProfile().CurScores );
		CloseScreen();
	}
}
