/*
 * Offers the ways to sign in: register or log in through a shared in-app web view, or continue as
 * a guest with AppBridgeHelper.appInfo.uuid. A web-view login result is stored and then followed
 * by the same register-or-login request the guest path sends. When that request succeeds, user
 * info is fetched, true goes to onLoginResultCallback, login success is broadcast and the popup
 * closes. On failure the popup shows a tip, closes into another popup, or opens a confirm dialog
 * that quits the app, depending on the error code. Analytics events are logged at each choice and
 * result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoginPopupView : PopupView
{
    /// <summary>
    /// Called with false when the dimmed background is tapped and with true after user info loads;
    /// it may stay null.
    /// </summary>
    public System.Action<bool> onLoginResultCallback;

    UiWebView webView;

    protected override void Start()
    {
        base.Start();

        // Popups share one GameObject named UiWebView; it is looked up by name and created only
        // when absent, so later popups reuse the same web view.
        var webViewPanel = GameObject.Find("UiWebView");
        if (webViewPanel == null)
        {
            webView = (new GameObject("UiWebView")).AddComponent<UiWebView>();
        } else
        {
            webView = webViewPanel.GetComponent<UiWebView>();
        }
        webView.webViewLoginCallback += WebView_WebViewLoginCallback;
		webView.webViewReceivedCallback += WebView_WebViewReceivedCallback;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The web view outlives this popup, so its handlers must be removed here or it would keep
        // calling into a destroyed object.
        if (webView != null)
        {
            webView.webViewLoginCallback -= WebView_WebViewLoginCallback;
			webView.webViewReceivedCallback -= WebView_WebViewReceivedCallback;
        }
    }

    public override void OnButtonClick(Button button)
    {
        // The base call runs any onButtonClick delegate before the name-based handling below.
        base.OnButtonClick(button);

        switch (button.name)
        {
            case "ButtonRegister":
                webView.LoadUrl(URLManager.GetWebRegisterUrl(AppBridgeHelper.appInfo.uuid));
                webView.ShowUiWebView();

                AppsFlyerHandler.XptCreate();
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("XPT_create");
                // WebView_WebViewLoginCallback reads this flag later to choose between the create
                // and login result event names.
                Singleton<GoogleAnalyticsController>.Instance.isXptCreate = true;
                break;

            case "ButtonXpoint":
                webView.LoadUrl(URLManager.GetWebLoginUrl(AppBridgeHelper.appInfo.uuid));
                webView.ShowUiWebView();

                AppsFlyerHandler.XptLogin();
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("XPT_login");
                Singleton<GoogleAnalyticsController>.Instance.isXptCreate = false;
                break;

            case "ButtonGuest":
                GuestLogin();
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("Guest_login");
                break;

            case "ButtonRules":
                webView.LoadUrl("https://games.example/tnc/");
                webView.ShowUiWebView();
                break;

            case "ButtonPolicy":
                webView.LoadUrl("https://games.example/policy/");
                webView.ShowUiWebView();
                break;

            case "DimBg":
                if (onLoginResultCallback!= null)
                {
                    onLoginResultCallback(false);
                }
                break;
        }
    }

    void WebView_WebViewLoginCallback(AccRefResponse response)
    {
        Debug.Log("LoginPopupView WebView_WebViewLoginCallback");

        // An error_code of 0 is taken as a successful web login; any other value is reported as
        // the failure reason.
        if (response.error_code == 0)
        {
            UserManager.SetUserLoginInfo(response);

            AppsFlyerHandler.XptResult(EMLanguage.successContext.ToString());

            var parameter = new Dictionary<string, string>();
            parameter.Add("Result", "Success");
            Singleton<GoogleAnalyticsController>.Instance.LogEvent(Singleton<GoogleAnalyticsController>.Instance.isXptCreate ? "XPT_create_result" : "XPT_login_result", parameter);

            // After the account info is stored, the same register-or-login request as the guest
            // path is sent, so both paths finish through GetUserInfo.
            GuestLogin();
        }
        else
        {
            TipManager.Instance().showTip(response.message);

            AppsFlyerHandler.XptResult(response.error_code.ToString());

            var parameter = new Dictionary<string, string>();
            parameter.Add("Result", "Failed");
            Singleton<GoogleAnalyticsController>.Instance.LogEvent(Singleton<GoogleAnalyticsController>.Instance.isXptCreate ? "XPT_create_result" : "XPT_login_result", parameter);
        }
    }

	void WebView_WebViewReceivedCallback(string message)
	{
		Debug.Log("LoginPopupView WebView_WebViewReceivedCallback");

        TipManager.Instance().showTip(message);
	}

    void GuestLogin()
    {
        UserManager.RegisterOrLoginUser(AppBridgeHelper.appInfo.uuid, () =>
        {
            // The first delegate shows a loading indicator; the failure branch below or the result
            // in GetUserInfo dismisses it.
            TipManager.Instance().ShowLoading(string.Empty);
        }, (bool success, EMErrorCode error) =>
        {
            if (success)
            {
                GetUserInfo();
            }
            else
            {
                TipManager.Instance().DismissLoading();

                // Error 10008 closes this popup and opens the XPointPopup popup type. Errors 10010
                // and 10011 open a confirm dialog whose button quits the application. Other errors
                // only show a tip and leave this popup open.
                if (error == EMErrorCode.API_RESPONSE_ERROR_10008)
                {
                    Close();

                    Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.XPointPopup);
                }
                else if (error == EMErrorCode.API_RESPONSE_ERROR_10010 || error == EMErrorCode.API_RESPONSE_ERROR_10011)
                {
                    var confirmPopup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ConfirmPopup) as ConfirmPopupView;
                    confirmPopup.title = Localizable.GetString(EMLanguage.commonError);
                    confirmPopup.message = Localizable.GetErrorString(error);
                    confirmPopup.buttonText = Localizable.GetString(EMLanguage.closeButtonContext);
                    confirmPopup.onButtonClick = (PopupView popup, Button button) =>
                    {
                        Application.Quit();
                    };
                }
                else
                {
                    TipManager.Instance().showTip(Localizable.GetErrorString(error));
                }
            }
        });

        // Reported whatever the outcome, since it sits outside both callbacks.
        AppsFlyerHandler.GuestLogin();
    }

    void GetUserInfo()
    {
        // No start delegate is passed, so the loading indicator shown by GuestLogin stays visible
        // until this result arrives.
        UserManager.GetUserInfo(null, (bool success, string error) =>
        {
            TipManager.Instance().DismissLoading();

            if (success)
            {
                if (onLoginResultCallback != null)
                {
                    // The callback runs before Close, while the popup still exists.
                    onLoginResultCallback(true);
                }

                SimpleBroadcastEvent.UserLoginSuccessed();

                Close();
            }
            else
            {
                // An empty error leaves the popup open with no message.
                if (!string.IsNullOrEmpty(error))
                {
                    TipManager.Instance().showTip(error);
                }
            }
        });
    }
}
