// Stand-in for Unity's mobile notifications (Android): the phone's notification centre is a
// device, so scheduling and cancelling a notification only print a line.
using System;

namespace Unity.Notifications.Android
{
    public enum Importance { Default = 3 }

    public class AndroidNotificationChannel
    {
        public string Id;
        public AndroidNotificationChannel(string id, string name, string description, Importance importance) { Id = id; }
    }

    public class AndroidNotification
    {
        public string Title, Text;
        public DateTime FireTime;
        public AndroidNotification(string title, string text, DateTime fireTime) { Title = title; Text = text; FireTime = fireTime; }
    }

    public static class AndroidNotificationCenter
    {
        /// <summary>
        /// Channels are not kept here, unlike Unity, whose notification centre registers the
        /// channel on the device.
        /// </summary>
        public static void RegisterNotificationChannel(AndroidNotificationChannel channel) { }

        public static void SendNotificationWithExplicitID(AndroidNotification notification, string channelId, int id)
        {
            Console.WriteLine("[notification] #" + id + " at " + notification.FireTime.ToString("yyyy-MM-dd HH:mm") + ": " + notification.Title);
        }

        public static void CancelScheduledNotification(int id) { Console.WriteLine("[notification] #" + id + " cancelled"); }
    }
}
