/*
 * Install/attribution events (app open, login, XPT binding, payment, the claw-machine play).
 * There is no attribution SDK here: every event is recorded through LogHelper.
 */
using System.Globalization;
using System.Text;

/// <summary>
/// Each public method forwards a fixed event name and optional name/value pairs to TrackEvent,
/// which writes the event as a single line through LogHelper.
/// </summary>
public static class AppsFlyerHandler
{
    #region App

    public static void OpenApp()
    {
        TrackEvent("Open_app");
    }

    public static void QuickStart()
    {
        TrackEvent("Quick_start");
    }

    public static void XptShop()
    {
        TrackEvent("XPT_shop");
    }

    #endregion

    #region Login / XPT

    public static void GuestLogin()
    {
        TrackEvent("Guest_login");
    }

    public static void XptCreate()
    {
        TrackEvent("XPT_create");
    }

    public static void XptLogin()
    {
        TrackEvent("XPT_login");
    }

    public static void XptResult(string result)
    {
        // The result text becomes the Result parameter, so a result of "x" logs "[AppsFlyer] event
        // XPT_result Result=x".
        TrackEvent("XPT_result", "Result", result);
    }

    public static void BindxptCreate()
    {
        TrackEvent("BindXPT_create");
    }

    public static void BindxptLogin()
    {
        TrackEvent("BindXPT_login");
    }

    public static void BindXptResult(string result)
    {
        TrackEvent("BindXPT_result", "Result", result);
    }

    #endregion

    #region Payment

    // 进入储值页的来源场景
    public static void EnterPayment(string source)
    {
        TrackEvent("Enter_payment", "EnterPaymentSource", source);
    }

    public static void PurhCase(float revenue)
    {
        // The invariant culture keeps the decimal point as '.', whatever the phone's locale is, so
        // 4.99 is logged as "4.99" and not "4,99".
        TrackEvent("Purchase", "Revenue", revenue.ToString(CultureInfo.InvariantCulture));
    }

    #endregion

    #region Room

    public static void EnterMachine(string deviceNo)
    {
        TrackEvent("Enter_device", "DeviceNumber", deviceNo);
    }

    public static void InsertCoin(string deviceNo, string inCoinTime)
    {
        // Two pairs are passed, and they are appended in this order: DeviceNumber, then
        // InCoinTime.
        TrackEvent("Insert_coin", "DeviceNumber", deviceNo, "InCoinTime", inCoinTime);
    }

    public static void InsertCoinExpire(string deviceNo)
    {
        TrackEvent("Insert_coin_expire", "DeviceNumber", deviceNo);
    }

    public static void QueueUp(string deviceNo)
    {
        TrackEvent("Queue_up", "DeviceNumber", deviceNo);
    }

    public static void QueueFull(string deviceNo)
    {
        TrackEvent("Queue_full", "DeviceNumber", deviceNo);
    }

    public static void QueueCancel(string queueOrder)
    {
        TrackEvent("Queue_cancel", "QueueOrder", queueOrder);
    }

    public static void CatchTime(string downClawTime, string deviceNo)
    {
        // The parameters are passed in a different order from the method's arguments, so
        // DeviceNumber is logged before DownClawTime.
        TrackEvent("Catch_time", "DeviceNumber", deviceNo, "DownClawTime", downClawTime);
    }

    public static void CatchManual(string deviceNo)
    {
        TrackEvent("Catch_manual", "DeviceNumber", deviceNo);
    }

    public static void CatchResult(string result, string deviceNo)
    {
        TrackEvent("Catch_result", "DeviceNumber", deviceNo, "Result", result);
    }

    public static void SwitchCamera()
    {
        TrackEvent("Switch_camera");
    }

    #endregion

    // pairs: name, value, name, value, ...
    private static void TrackEvent(string eventName, params string[] pairs)
    {
        StringBuilder builder = new StringBuilder("[AppsFlyer] event ");
        builder.Append(eventName);
        // Pairs are read two at a time. A trailing name with no value is dropped, so
        // ["DeviceNumber","A1","InCoinTime"] adds only "DeviceNumber=A1". With no pairs, only the
        // event name is logged.
        for (int i = 0; i + 1 < pairs.Length; i += 2)
        {
            // A null value appends nothing, so a null deviceNo logs as "DeviceNumber=".
            builder.Append(' ').Append(pairs[i]).Append('=').Append(pairs[i + 1]);
        }
        LogHelper.Info(builder.ToString());
    }
}
