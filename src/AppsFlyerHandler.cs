/*
 * Install/attribution events (app open, login, XPT binding, payment, the claw-machine play).
 * There is no attribution SDK here: every event is recorded through LogHelper.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class AppsFlyerHandler
{
    #region App

    public static void OpenApp()
    {
        TrackEvent("Open_app", null);
    }

    public static void QuickStart()
    {
        TrackEvent("Quick_start", null);
    }

    public static void XptShop()
    {
        TrackEvent("XPT_shop", null);
    }

    #endregion

    #region Login / XPT

    public static void GuestLogin()
    {
        TrackEvent("Guest_login", null);
    }

    public static void XptCreate()
    {
        TrackEvent("XPT_create", null);
    }

    public static void XptLogin()
    {
        TrackEvent("XPT_login", null);
    }

    public static void XptResult(string result)
    {
        TrackEvent("XPT_result", Params("Result", result));
    }

    public static void BindxptCreate()
    {
        TrackEvent("BindXPT_create", null);
    }

    public static void BindxptLogin()
    {
        TrackEvent("BindXPT_login", null);
    }

    public static void BindXptResult(string result)
    {
        TrackEvent("BindXPT_result", Params("Result", result));
    }

    #endregion

    #region Payment

    // 进入储值页的来源场景
    public static void EnterPayment(string source)
    {
        TrackEvent("Enter_payment", Params("EnterPaymentSource", source));
    }

    public static void PurhCase(float revenue)
    {
        TrackEvent("Purchase", Params("Revenue", revenue.ToString(CultureInfo.InvariantCulture)));
    }

    #endregion

    #region Room

    public static void EnterMachine(string deviceNo)
    {
        TrackEvent("Enter_device", Params("DeviceNumber", deviceNo));
    }

    public static void InsertCoin(string deviceNo, string inCoinTime)
    {
        Dictionary<string, string> parameters = Params("DeviceNumber", deviceNo);
        parameters.Add("InCoinTime", inCoinTime);
        TrackEvent("Insert_coin", parameters);
    }

    public static void InsertCoinExpire(string deviceNo)
    {
        TrackEvent("Insert_coin_expire", Params("DeviceNumber", deviceNo));
    }

    public static void QueueUp(string deviceNo)
    {
        TrackEvent("Queue_up", Params("DeviceNumber", deviceNo));
    }

    public static void QueueFull(string deviceNo)
    {
        TrackEvent("Queue_full", Params("DeviceNumber", deviceNo));
    }

    public static void QueueCancel(string queueOrder)
    {
        TrackEvent("Queue_cancel", Params("QueueOrder", queueOrder));
    }

    public static void CatchTime(string downClawTime, string deviceNo)
    {
        Dictionary<string, string> parameters = Params("DeviceNumber", deviceNo);
        parameters.Add("DownClawTime", downClawTime);
        TrackEvent("Catch_time", parameters);
    }

    public static void CatchManual(string deviceNo)
    {
        TrackEvent("Catch_manual", Params("DeviceNumber", deviceNo));
    }

    public static void CatchResult(string result, string deviceNo)
    {
        Dictionary<string, string> parameters = Params("DeviceNumber", deviceNo);
        parameters.Add("Result", result);
        TrackEvent("Catch_result", parameters);
    }

    public static void SwitchCamera()
    {
        TrackEvent("Switch_camera", null);
    }

    #endregion

    private static Dictionary<string, string> Params(string key, string value)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(key, value);
        return parameters;
    }

    private static void TrackEvent(string eventName, Dictionary<string, string> parameters)
    {
        StringBuilder builder = new StringBuilder("[AppsFlyer] event ");
        builder.Append(eventName);
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                builder.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            }
        }
        LogHelper.Info(builder.ToString());
    }
}
