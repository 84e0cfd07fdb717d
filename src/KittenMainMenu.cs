/*
 * Turns taps on this object into events. Each touch that begins casts a ray from the main camera
 * against this object's own collider. A hit records an achievement event and invokes
 * mOnKittenMainMenu.
 */
using UnityEngine;

public class KittenMainMenu : MonoBehaviour
{
	public delegate void VoidDelegate();
	public VoidDelegate mOnKittenMainMenu;

	private float mLastTouchTime = 0.0f;
	private float mMaxWaitTime = 2.5f;
	
	public void Update()
	{
		// Taps are ignored for 2.5 s after a hit. Because mLastTouchTime starts at zero, taps
		// during the first 2.5 s of play are ignored too.
		if (Time.time - mLastTouchTime > mMaxWaitTime)
		{
			CheckTouch();
		}
	}
	
	private void CheckTouch()
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				TouchDown(touch.position);
			}
		}
	}
	
	private void TouchDown(Vector3 _position)
	{
		if (Camera.main == null)
		{
			return;
		}
		
		Ray touchRay = Camera.main.ScreenPointToRay(_position);
		RaycastHit hit = new RaycastHit();
		if (collider.Raycast(touchRay, out hit, 1000.0f))
		{
			AchievementManager.Instance.PushTheCat(AchievementManager.CatPosition.EPISODE_SCREEN);
			
			mLastTouchTime = Time.time;
			if (mOnKittenMainMenu != null)
			{
				mOnKittenMainMenu();
			}
		}
	}
}
