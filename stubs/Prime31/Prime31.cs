// Stand-in for the Prime31 Android plug-ins (EtceteraAndroid local notifications, GoogleCloudMessaging
// push registration): notifications are accepted and numbered but nothing is shown; push registration
// never answers, there being no push service to reach.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public bool sound;
        public bool vibrate;
        public int cancelsNotificationId;

        public AndroidNotificationConfiguration(long _secondsFromNow, string _title, string _subtitle, string _tickerText)
        {
            this.secondsFromNow = _secondsFromNow;
            this.title = _title;
            this.subtitle = _subtitle;
            this.tickerText = _tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        private static readonly Dictionary<int, AndroidNotificationConfiguration> scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
        private static int nextId = 1;

        /// <summary>Takes the notification and returns its id (a new one each time).</summary>
        public static int scheduleNotification(AndroidNotificationConfiguration _configuration)
        {
            int id = nextId++;
            scheduled[id] = _configuration;
            return id;
        }

        public static void cancelNotification(int _notificationId)
        {
            scheduled.Remove(_notificationId);
        }
    }

    public static class GoogleCloudMessaging
    {
        public static void register(string _senderId)
        {
        }
    }

    public static class GoogleCloudMessagingManager
    {
        public static event Action<string> registrationSucceededEvent;
    }
}
