/*
 * Static helpers for the Zendesk support account: a lazily created shared Zendesk object and two
 * requests to the member host. Each request first calls loadingAction, posts through
 * APIManager.PostHttp, then reports through completeAction as success with an empty string or
 * failure with a localized error message.
 */
using System;
using System.Collections.Generic;

public class ZendeskManager
{
    #region Public Fuction
    public static Zendesk ZendeskInfo()
    {
        if (_zendeskInfo == null)
        {
            _zendeskInfo = new Zendesk();
        }
        return _zendeskInfo;
    }

    public static void checkIsZendeskUserRegistered(Action loadingAction, Action<bool, string> completeAction)
    {
        if (loadingAction != null)
        {
            loadingAction();
        }
        string url = RequestUrls.GetApiUrl(HostManager.memberHost, RequestUrls.API_CHECK_IS_ZENDESK_USER);
        // Posted with no body; a null response calls neither completeAction, and a nonzero
        // error_code reports failure.
        APIManager.PostHttp<CheckIsZendeskUserRegisteredResponse>(url, null, null, (response) =>
        {
            if (response != null)
            {
                if (response.error_code != 0)
                {
                    if (completeAction != null)
                    {
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.error_code)));
                    }
                }
                else
                {
                    // registered is copied only when non-null, so an earlier value survives a
                    // response that lacks it.
                    if (response.registered != null)
                    {
                        ZendeskInfo().registered = response.registered;
                    }
                    if (completeAction != null)
                    {
                        completeAction(true, string.Empty);
                    }
                }
            }
        }, (error) =>
        {
            if (completeAction != null)
            {
                // Transport errors pass their own error to GetErrorString.
                completeAction(false, Localizable.GetErrorString(error));
            }
        }, null);
    }

    public static void registerZendeskUserInfo(string username, string email, Action loadingAction, Action<bool, string> completeAction)
    {
        if (loadingAction != null)
        {
            loadingAction();
        }
        string url = RequestUrls.GetApiUrl(HostManager.memberHost, RequestUrls.API_REGISTER_ZENDESK_USER);
        // The body is a JSON object with the keys user-name and email.
        string param = JsonHelper.GetJson(new Dictionary<string, string> { { "user-name", username }, { "email", email } });
        APIManager.PostHttp<BaseResponse>(url, null, param, (response) =>
        {
            if (response != null)
            {
                if (response.errCode != 0)
                {
                    if (completeAction != null)
                    {
                        // errCode is scaled by 100 before mapping, so errCode 3 is looked up as
                        // 300.
                        completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode * 100)));
                    }
                }
                else
                {
                    if (completeAction != null)
                    {
                        completeAction(true, string.Empty);
                    }
                }
            }
        }, (error) =>
        {
            if (completeAction != null)
            {
                // Any transport error is reported as API_RESPONSE_ERROR_30004, whatever the error
                // was.
                completeAction(false, Localizable.GetErrorString(EMErrorCode.API_RESPONSE_ERROR_30004));
            }
        }, null);
    }
    #endregion

    private static Zendesk _zendeskInfo;
}
