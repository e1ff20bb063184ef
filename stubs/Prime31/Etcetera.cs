// Stand-in for the Android native plug-in (alerts and local notifications); no device is reached.
// It keeps the alerts shown and the notifications scheduled so a run can see them, and a test can
// press an alert's button or deliver a notification.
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
        public string extraData;
        public string smallIcon;
        public string largeIcon;
        public int color;
        public int id { get; internal set; }

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroidManager
    {
        public static event Action<string> alertButtonClickedEvent;
        public static event Action<string> notificationReceivedEvent;

        internal static void Click(string button) => alertButtonClickedEvent?.Invoke(button);
        internal static void Receive(string extraData) => notificationReceivedEvent?.Invoke(extraData);
    }

    public static class EtceteraAndroid
    {
        private static int _nextId = 1;

        /// <summary>What the device shows: each alert's title, message and buttons.</summary>
        public static List<string[]> ShownAlerts { get; } = new List<string[]>();

        /// <summary>The notifications waiting to fire, in the order they were scheduled.</summary>
        public static List<AndroidNotificationConfiguration> Scheduled { get; } = new List<AndroidNotificationConfiguration>();

        public static void showAlert(string title, string message, string positiveButton) =>
            ShownAlerts.Add(new[] { title, message, positiveButton });

        public static void showAlert(string title, string message, string positiveButton, string negativeButton) =>
            ShownAlerts.Add(new[] { title, message, positiveButton, negativeButton });

        public static int scheduleNotification(AndroidNotificationConfiguration notification)
        {
            notification.id = _nextId++;
            Scheduled.Add(notification);
            return notification.id;
        }

        public static void cancelNotification(int notificationId) => Scheduled.RemoveAll(n => n.id == notificationId);

        public static void cancelAllNotifications() => Scheduled.Clear();

        /// <summary>Delivers nothing by itself; a test delivers with DeliverNotification.</summary>
        public static void checkForNotifications() { }

        /// <summary>For tests: the user presses a button of the alert shown last.</summary>
        public static void PressAlertButton(string button) => EtceteraAndroidManager.Click(button);

        /// <summary>For tests: a scheduled notification fires and the user opens it.</summary>
        public static void DeliverNotification(int notificationId)
        {
            AndroidNotificationConfiguration notification = Scheduled.Find(n => n.id == notificationId);
            Scheduled.Remove(notification);
            EtceteraAndroidManager.Receive(notification.extraData);
        }

        public static void ResetStandIn()
        {
            ShownAlerts.Clear();
            Scheduled.Clear();
        }
    }
}
