// Stand-in for the platform services reached through the engine: the Social API (Game Center /
// Google Play games) and local notifications. There is no game service here, so signing in is
// refused and progress reports fail; scheduled notifications are kept and logged, never shown.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> _callback);
    }

    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated
            {
                get { return false; }
            }

            public void Authenticate(Action<bool> _callback)
            {
                Debug.Log("Social: sign-in is not available here");
                if (_callback != null)
                    _callback(false);
            }
        }

        static ILocalUser sLocalUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return sLocalUser; }
        }

        public static void ReportProgress(string _id, double _progress, Action<bool> _callback)
        {
            Debug.Log("Social: progress " + _id + " not reported, no game service here");
            if (_callback != null)
                _callback(false);
        }
    }

    public class LocalNotification
    {
        public DateTime fireDate;
        public string alertBody;
    }

    public static class NotificationServices
    {
        static List<LocalNotification> sScheduled = new List<LocalNotification>();

        public static LocalNotification[] scheduledLocalNotifications
        {
            get { return sScheduled.ToArray(); }
        }

        public static void ScheduleLocalNotification(LocalNotification _notification)
        {
            sScheduled.Add(_notification);
            Debug.Log("Notification scheduled for " + _notification.fireDate.ToString("u") + ": " + _notification.alertBody);
        }

        public static void CancelAllLocalNotifications()
        {
            if (sScheduled.Count > 0)
                Debug.Log("Notifications cancelled: " + sScheduled.Count);
            sScheduled.Clear();
        }
    }
}
