using UnityEngine;

/// <summary>
/// Комиксы  
/// </summary>
public class ComicsScreen : BaseGameScreen
{
	private Camera mMainCamera;
	private Camera mComicsCamera;
	private Animation mComicsAnim;
	
	/// <summary>
	/// Конструктор 
	/// </summary>
	public ComicsScreen()
	{
		mPrefabId = "Prefabs/GUI/Screens/ComicsScreen";
	}

	/// <summary>
	/// Старт вызывается перед методом Update вообще то
	/// </summary>
	public void Start()
	{
		base.Start();
				
		mMainCamera = Camera.main;
		// The main camera is switched off while the comic's own camera renders, and CloseComics
		// turns it back on.
		mMainCamera.enabled = false;
		
		mComicsCamera = mCurrentObject.GetComponentInChildren<Camera>();
		mComicsAnim = mCurrentObject.GetComponentInChildren<ComicsAnimation>().mComics;
		
		mComicsAnim.Play();
	}	
	
	public void OnGUI()
	{
		base.OnGUI();
		// Any touch skips the comic.
		if( Event.current.type == EventType.MouseDown )
		{
			CloseComics();
		}
	}
	
	/// <summary>
	/// Нажатие на кнопку Escape
	/// </summary>
	public override void OnEscape()
	{
		base.OnEscape();
		CloseComics();
	}
	
	/// <summary>
	/// Апдейт
	/// </summary>
	public void Update()
	{
		base.Update();
		if( mComicsAnim == null )
			return;
		if( !mComicsAnim.isPlaying )
		{
			// Closes on its own when the animation ends. The reference is cleared so this close
			// runs only once.
			CloseComics();
			mComicsAnim = null;
		}
	}
	
	/// <summary>
	/// Закрытие анимации и возврат в начало
	/// </summary>
	private void CloseComics()
	{
		// Restore the main camera before the screen closes so the scene doesn't go without a
		// rendering camera.
		mMainCamera.enabled = true;
	
		mComicsCamera.gameObject.SetActiveRecursively( false );
		
		CloseScreen();	
	}

	/// <summary>
	/// Очистка памяти
	/// </summary>
	public override void UninitScreen()
	{
		base.UninitScreen();
	}
}
