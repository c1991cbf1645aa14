/*
 * Builds the URLs the client opens or calls on the hosts held by HostManager, and runs the startup
 * validation request. Web page URLs come from RequestUrls.GetWebUrl on the member host, followed
 * by a query string with appId and appVersion, plus a bearer token, nonce or timestamp where the
 * page needs one. GetAPIValidate fetches GetValidateUrl through APIManager, hands the reply to
 * VersionHelper and turns it into an EMServerStatus for the caller.
 */
using System;

public class URLManager
{
    /// <summary>
    /// Sent as the app_id query parameter here and as the app-id header by UserManager, so
    /// assigning it changes every URL and header built afterwards.
    /// </summary>
    public static string appId = "YOUR_APP_ID";
    /// <summary>
    /// Read from the Unity player settings once, when the class is first used, and reused for every
    /// app_version parameter and app-version header.
    /// </summary>
    public static string appVersion = UnityEngine.Application.version;

    /// <summary>
    /// 網站XPT登入
    /// </summary>
    /// <returns></returns>
    public static string GetWebLoginUrl(string udid)
    {
        string url = RequestUrls.GetWebUrl(HostManager.memberHost, "web/mighty/loginwithxpt");
        // Values are appended with string.Format as held, without URL escaping.
        url += string.Format("?app_id={0}&app_version={1}", appId, appVersion);
        return url;
    }

    /// <summary>
    /// 網站XPT註冊
    /// </summary>
    /// <returns></returns>
    public static string GetWebRegisterUrl(string udid)
    {
        string url = RequestUrls.GetWebUrl(HostManager.memberHost, "web/mighty/registeracc");
        url += string.Format("?app_id={0}&app_version={1}", appId, appVersion);
        return url;
    }

    /// <summary>
    /// 網站XPT登入綁定
    /// </summary>
    /// <returns></returns>
    public static string GetWebBindLoginUrl(string accessToken)
    {
        string url = RequestUrls.GetWebUrl(HostManager.memberHost, "web/mighty/bindloginxptacc");
        // Unlike the plain login and register pages, the bind pages also carry the caller's access
        // token as the bearer query parameter.
        url += string.Format("?app_id={0}&app_version={1}&bearer={2}", appId, appVersion, accessToken);
        return url;
    }

    /// <summary>
    /// 網站XPT註冊綁定
    /// </summary>
    /// <returns></returns>
    public static string GetWebBindRegisterUrl(string accessToken)
    {
        string url = RequestUrls.GetWebUrl(HostManager.memberHost, "web/mighty/bindregisterxptacc");
        url += string.Format("?app_id={0}&app_version={1}&bearer={2}", appId, appVersion, accessToken);
        return url;
    }

    public static string GetValidateUrl()
    {
        // validateHost is joined with a slash, and the ts parameter from DateTimeHelper.TimeStamp
        // makes the URL change whenever the timestamp does.
        return string.Format("{0}/validate/validate.json?app_version={1}&ts={2}", HostManager.validateHost, appVersion, DateTimeHelper.TimeStamp().ToString());
    }

    public static string GetBannerValidateUrl()
    {
        return string.Format("{0}/banner/banner.json", HostManager.memberHost);
    }


    public static string GetPayUrl()
    {
        return string.Format("{0}/transaction/v1/", HostManager.transactionHost);
    }

    public static string GetMailUrl()
    {
        return HostManager.mailBoxHost;
    }

    public static string GetXPTioUrl()
    {
        return HostManager.xptIoHost;
    }

    /// <summary>
    /// 網站購物車
    /// </summary>
    /// <param name="nonce"></param>
    /// <returns></returns>
    public static string GetStoreUrl(string nonce)
    {
        string url = RequestUrls.GetWebUrl(HostManager.memberHost, "web/shop/openshoppost");
        url += string.Format("?app_id={0}&app_version={1}&nonce={2}", appId, appVersion, nonce);
        return url;
    }
    /// <summary>
    /// banner
    /// </summary>
    /// <returns></returns>
    public static string GetBannerUrl()
    {
        string url = RequestUrls.GetWebUrl(HostManager.memberHost, "banner");
        // string.Format with no arguments yields just a slash, so the result is the banner URL
        // from GetWebUrl with a trailing slash.
        url += string.Format("/");
        return url;
    }
    /// <summary>
    /// redeem operate_code
    /// </summary>
    /// <returns></returns>
    public static string GetExchangeCodeUrl(string token)
    {
        string url = RequestUrls.GetWebUrl(HostManager.memberHost, "redeem/index.html");
        // The token goes in as access_token and the current timestamp as ts, formatted with its
        // default string form.
        url += string.Format("?access_token={0}&ts={1}", token, DateTimeHelper.TimeStamp());
        return url;
    }

    /// <summary>
    /// loadingAction runs synchronously before the request starts. When the request fails,
    /// completeAction receives EMServerNormal with a null response, so callers must check the
    /// response for null before reading it.
    /// </summary>
    public static void GetAPIValidate(Action loadingAction, Action<EMServerStatus, GetValidateResponse> completeAction)
    {
        if (loadingAction != null)
        {
            loadingAction();
        }
        APIManager.GetHttp<GetValidateResponse>(URLManager.GetValidateUrl(), null,
           (response) =>
           {
               // VersionHelper is configured from every successful reply before the status is
               // decided.
               VersionHelper.Config(response.app_version_review, UnityEngine.Application.version, response.av_custom_mode, response.avr_custom_mode);
               VersionHelper.ConfigUrl(response.maintenance_url, response.redirect_url);
               EMServerStatus status = EMServerStatus.EMServerNormal;
               // The version check takes precedence over server status. A reply whose app_version
               // fails isValid and whose server_status is 0 yields EMServerVersionNewer. Only a
               // valid version with server_status 0 yields EMServerOffLine, and anything else
               // stays EMServerNormal.
               if (!VersionHelper.isValid(response.app_version, UnityEngine.Application.version))
               {
                   status = EMServerStatus.EMServerVersionNewer;
               }
               else if (response.server_status == 0)
               {
                   status = EMServerStatus.EMServerOffLine;
               }
               if (completeAction != null)
               {
                   completeAction(status, response);
               }
           },
           (error) =>
           {
               if (completeAction != null)
               {
                   completeAction(EMServerStatus.EMServerNormal, null);
               }
           });
    }

}
