/*
 * Binds the current account to XPoint or switches to another account, through the same shared
 * UiWebView that LoginPopupView uses. The login and register buttons load bind pages built from
 * the user's access token and set a flag that chooses the analytics event name for the result. A
 * binding result stores login info, refreshes user info and calls onLoginSuccessCallback, and the
 * popup closes either way. A switch result stores login info and reruns register-or-login. When
 * that succeeds, user info is fetched, onSwitchSuccessCallback runs and the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class XPointPopupView : PopupView
{
    UiWebView webView;

    /// <summary>
    /// Either callback may stay null; each runs only after user info has loaded.
    /// </summary>
    public System.Action onLoginSuccessCallback;
    public System.Action onSwitchSuccessCallback;

    protected override void Start()
    {
        base.Start();

        // Found by name or created, so all popups share one web view.
        var webViewPanel = GameObject.Find("UiWebView");
        if (webViewPanel == null)
        {
            webView = (new GameObject("UiWebView")).AddComponent<UiWebView>();
        }
        else
        {
            webView = webViewPanel.GetComponent<UiWebView>();
        }
        webView.webViewBindingCallback += WebView_WebViewBindingCallback;
        webView.webViewSwitchUserCallback += WebView_WebViewSwitchAccountCallback;
        // Whenever the web view raises its close callback, this popup is destroyed as well.
        webView.webViewCloseCallback += Close;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The handlers come off the long-lived web view so it never calls a destroyed popup.
        if (webView != null)
        {
            webView.webViewBindingCallback -= WebView_WebViewBindingCallback;
            webView.webViewSwitchUserCallback -= WebView_WebViewSwitchAccountCallback;
            webView.webViewCloseCallback -= Close;
        }
    }

    void WebView_WebViewBindingCallback(AccRefResponse response)
    {
        if (response.error_code == 0)
        {
            UserManager.SetUserLoginInfo(response);

            // The first delegate shows the loading indicator; the result delegate dismisses it
            // before acting.
            UserManager.GetUserInfo(() =>
            {
                TipManager.Instance().ShowLoading(string.Empty);

            }, (bool success, string content) =>
            {
                TipManager.Instance().DismissLoading();

                if (success)
                {
                    if (onLoginSuccessCallback!= null)
                    {
                        onLoginSuccessCallback();
                    }
                }
                else
                {
                    TipManager.Instance().showTip(content);
                }
            });

            AppsFlyerHandler.BindXptResult(EMLanguage.successContext.ToString());
            var parameter = new Dictionary<string, string>();
            parameter.Add("Result", "Success");
            // The button that opened the web page set isBindXptCreate, which chooses between the
            // create and login event names.
            Singleton<GoogleAnalyticsController>.Instance.LogEvent(Singleton<GoogleAnalyticsController>.Instance.isBindXptCreate ? "BindXPT_create_result" : "BindXPT_login_result", parameter);
        }
        else
        {
            TipManager.Instance().showTip(response.message);

            AppsFlyerHandler.BindXptResult(response.error_code.ToString());
            var parameter = new Dictionary<string, string>();
            parameter.Add("Result", "Failed");
            Singleton<GoogleAnalyticsController>.Instance.LogEvent(Singleton<GoogleAnalyticsController>.Instance.isBindXptCreate ? "BindXPT_create_result" : "BindXPT_login_result", parameter);
        }

        // Runs in both branches right after the user-info request is issued, without waiting for
        // its result.
        Close();
    }

    void WebView_WebViewSwitchAccountCallback(AccRefResponse response)
    {
        Debug.Log("LoginPopupView WebView_WebViewLoginCallback");

        if (response.error_code == 0)
        {
            // The new account's login info is stored before Login sends the register-or-login
            // request.
            UserManager.SetUserLoginInfo(response);

            Login();
        }
        else
        {
            TipManager.Instance().showTip(response.message);
        }
    }

    void Login()
    {
        UserManager.RegisterOrLoginUser(AppBridgeHelper.appInfo.uuid, () =>
        {
            TipManager.Instance().ShowLoading(string.Empty);
        }, (bool success, EMErrorCode error) =>
        {
            if (success)
            {
                // The loading indicator shown when the request starts stays up through this nested
                // fetch and is dismissed only in its result.
                UserManager.GetUserInfo(null, (bool _success, string _error) =>
                {
                    TipManager.Instance().DismissLoading();

                    if (_success)
                    {
                        if (onSwitchSuccessCallback != null)
                        {
                            onSwitchSuccessCallback();
                        }

                        Close();
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(_error))
                        {
                            TipManager.Instance().showTip(_error);
                        }
                    }
                });
            }
            else
            {
                TipManager.Instance().DismissLoading();

                // Error handling matches LoginPopupView.GuestLogin. Error 10008 closes this popup
                // and opens the XPointPopup popup type, 10010 and 10011 lead to a quit dialog, and
                // other errors show a tip.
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

        // Reported whatever the outcome, as it sits outside both callbacks.
        AppsFlyerHandler.GuestLogin();
    }

    public override void OnButtonClick(Button button)
    {
        base.OnButtonClick(button);

        switch (button.name)
        {
            case "ButtonLogin":
                // Bind pages take the current user's access token, while the login popup passes
                // the device uuid.
                webView.LoadUrl(URLManager.GetWebBindLoginUrl(UserManager.GetUser().accessToken));
                webView.ShowUiWebView();

                AppsFlyerHandler.BindxptLogin();
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("BindXPT_login");
                Singleton<GoogleAnalyticsController>.Instance.isBindXptCreate = false;
                break;

            case "ButtonRegister":
                webView.LoadUrl(URLManager.GetWebBindRegisterUrl(UserManager.GetUser().accessToken));
                webView.ShowUiWebView();

                AppsFlyerHandler.BindxptCreate();
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("BindXPT_create");
                Singleton<GoogleAnalyticsController>.Instance.isBindXptCreate = true;
                break;

            case "DimgBg":
                // Broadcasts a non-instant close to listening popups instead of calling Close on
                // this one.
                SimpleBroadcastEvent.PopupClose(false);
                break;
        }
    }
}
