/*
 * Time helpers. Server times and TimeStamp are Unix milliseconds; dates are given in the phone's
 * local time.
 */
using System;

public static class DateTimeHelper
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // 当前时间戳(毫秒), 取整
    public static double TimeStamp()
    {
        return Math.Floor((DateTime.UtcNow - UnixEpoch).TotalMilliseconds);
    }

    // 毫秒时间戳 -> 本地时间
    public static DateTime GetDate(this long ms)
    {
        return GetDate((double)ms);
    }

    public static DateTime GetDate(double ms)
    {
        return UnixEpoch.AddMilliseconds(ms).ToLocalTime();
    }

    // 距离某个时间还剩几天(不足一天按一天算, 已过期为0)
    public static int RemainDays(DateTime date)
    {
        DateTime local = date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
        double days = (local - DateTime.Now).TotalDays;
        if (days <= 0)
        {
            return 0;
        }
        return (int)Math.Ceiling(days);
    }
}
