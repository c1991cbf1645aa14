/*
 * Reminds the player of a prize's deadline: a local notification one day before it, for each prize
 * in the backpack, dropped again when the prize leaves the bag (recycled or ordered).
 */
using System;
using System.Collections.Generic;
using Unity.Notifications.Android;

public class LocalNotificationController
{
    private const string CHANNEL_ID = "prize_deadline";

    private static LocalNotificationController _instance;

    public static LocalNotificationController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalNotificationController();
                AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel(CHANNEL_ID, "Prize deadline", "Prizes about to expire", Importance.Default));
            }
            return _instance;
        }
    }

    // productId -> deadline (ms)
    public void AddProductDeadline(Dictionary<long, long> deadlines)
    {
        foreach (KeyValuePair<long, long> deadline in deadlines)
        {
            DateTime fireTime = DateTimeHelper.GetDate(deadline.Value).AddDays(-1);
            if (fireTime > DateTime.Now)
            {
                AndroidNotificationCenter.SendNotificationWithExplicitID(new AndroidNotification(Localizable.GetString(EMLanguage.backpackPostTimeout), string.Empty, fireTime), CHANNEL_ID, NotificationId(deadline.Key));
            }
        }
    }

    public void RemoveProductDeadline(List<long> productIds)
    {
        foreach (long productId in productIds)
        {
            AndroidNotificationCenter.CancelScheduledNotification(NotificationId(productId));
        }
    }

    private static int NotificationId(long productId)
    {
        return (int)(productId % int.MaxValue);
    }
}
