/*
 * Schedules a local reminder when the app is paused and cancels all reminders when it resumes.
 * Start registers this component as the shared Instance and fills the message pool.
 * MakeNotification does nothing when the options turn notifications off or the pool is empty.
 */
using System.Collections.Generic;

using UnityEngine;


public class NotificationManager : MonoBehaviour
{
	private static NotificationManager sInstance;
	
	private List<string> mMessages = new List<string>();

	public static NotificationManager Instance
	{
		get { return sInstance; }
		set { sInstance = value; }
	}

	public void Start()
	{
		Instance = this;
		mMessages.Add("Your kitten is asleep and dreams of playing with you again");
		mMessages.Add("Wake your kitten up and play with them again?");
		mMessages.Add("Dont forget to wake the cat and play wth them some more!");
		mMessages.Add("Kittens get bored easily if there's no'one to play with!");
	}
	
	public void OnApplicationPause(bool _pause)
	{
		if (_pause)
		{
			MakeNotification();
		}
		else
		{
			CancelNotification();
		}
	}
	
	public void MakeNotification()
	{
		if (!OptionsManager.Instance.mNotificationsOn)
		{
			return;
		}
		
		if (mMessages.Count == 0)
		{
			return;
		}
		
		// One reminder at a time, a day after the game went to the background.
		NotificationServices.CancelAllLocalNotifications();
		
		LocalNotification notification = new LocalNotification();
		notification.fireDate = System.DateTime.Now.AddDays(1);
		// One message is drawn at random from the pool for each scheduled reminder.
		notification.alertBody = mMessages[Random.Range(0, mMessages.Count)];
		NotificationServices.ScheduleLocalNotification(notification);
	}
	
	public void CancelNotification()
	{
		NotificationServices.CancelAllLocalNotifications();
	}
}
