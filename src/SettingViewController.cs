/*
 * Drives the settings screen. On Awake it creates a web view for account pages, wires the button
 * listeners and picks between the visitor and signed-in panels from the current user id. It also
 * subscribes to the login-success broadcast, which moves to the user info scene. Guest start and a
 * successful web login both lead into VistorStart, which logs in by device uuid and, on success,
 * fetches user info before switching scenes. Tab navigation to protected scenes passes a token
 * check first, and the music toggle keeps the icon in step with the audio manager's mute flag.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine.Events;
using static I2.Loc.LocalizationManager;
public class SettingViewController : BaseViewController
{        
    public RectTransform rtContent;
    public Image imageSound;
    /// <summary>
    /// OnImage is shown on imageSound while music plays and OffImage while it is muted; see
    /// ChangeMusicIconSwitch.
    /// </summary>
    public Sprite OnImage;
    public Sprite OffImage;
    /// <summary>
    /// Overlay that is active only while music is muted.
    /// </summary>
    public Image musicIconClose;
    public Button buttonBack;
    public Button buttonMusic;
    public Button buttonContact, buttonPrivacyPolicy, buttonRules;
    public Button buttonLogout;
    public Button buttonRegister, buttonStart, buttonLogin, buttonEng, buttonChi;
    /// <summary>
    /// Only one is active at a time: vistorView when the user id is empty, aboutView otherwise.
    /// </summary>
    public GameObject aboutView, vistorView;
    /// <summary>
    /// Opened by ContactClick and by the ButtonContactUs case of OnButtonClick.
    /// </summary>
    private const string contactUsUrl = "https://support.example/hc/zh-tw/requests/new";        
    /// <summary>
    /// Created once in Awake and reused by the privacy, rules, register and login actions; its
    /// callbacks deliver the web login result.
    /// </summary>
    private UiWebView webView;

    #region Unity Function
    /// <summary>
    /// The web view is created and its callbacks attached before any button can use it, and Init
    /// reads the audio and user state to set up the panels. The static event subscription made here
    /// is removed in OnDestroy so a destroyed controller is not called.
    /// </summary>
    private void Awake() {
        InitWebView();
        BindingClick();
        Init();          

        SimpleBroadcastEvent.eventOnUserLoginSuccess += OnUserLoginSuccess;
    }

    protected override void Start() {
        base.Start();
    }

    private void OnDestroy() {
        SimpleBroadcastEvent.eventOnUserLoginSuccess -= OnUserLoginSuccess;
    }

    private void OnUserLoginSuccess() {
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.USER_INFO_SCENE);
    }

    private void InitWebView() {
        // The listeners added here are the only route by which web login results and page messages
        // reach this class.
        webView = new GameObject("UiWebView").AddComponent<UiWebView>();
        webView.webViewLoginCallback += WebView_WebViewLoginCallback;
        webView.webViewReceivedCallback += WebView_WebViewReceivedCallback;
    }

    /// <summary>
    /// An error_code of 0 means success: the response is stored through SetAccRef, which then runs
    /// the device login path. In both branches the event name depends on isXptCreate, set by
    /// RegisterClick (true) or LoginClick (false), so the result is logged against the flow that
    /// was opened. On failure the server message is shown and the numeric code is sent as the
    /// result.
    /// </summary>
    private void WebView_WebViewLoginCallback(AccRefResponse response) {
        if (response.error_code == 0) {
            SetAccRef(response);
            AppsFlyerHandler.XptResult(EMLanguage.successContext.ToString());

            Dictionary<string, string> eventDic = new Dictionary<string, string>();
            eventDic.Add("Result", "Success");
            Singleton<GoogleAnalyticsController>.Instance.LogEvent(Singleton<GoogleAnalyticsController>.Instance.isXptCreate ? "XPT_create_result" : "XPT_login_result", eventDic);
        }
        else {
            TipManager.Instance().showTip(response.message); 
            AppsFlyerHandler.XptResult(response.error_code.ToString());

            Dictionary<string, string> eventDic = new Dictionary<string, string>();
            eventDic.Add("Result", "Failed");
            Singleton<GoogleAnalyticsController>.Instance.LogEvent(Singleton<GoogleAnalyticsController>.Instance.isXptCreate ? "XPT_create_result" : "XPT_login_result", eventDic);
        }
    }

    /// <summary>
    /// Any other message from the web page is shown as a tip.
    /// </summary>
    private void WebView_WebViewReceivedCallback(string message) {
        TipManager.Instance().showTip(message);
    }

    private void BindingClick() {
        buttonBack.onClick.AddListener(BackClick);

        buttonMusic.onClick.AddListener(MusicSwitch);

        buttonContact.onClick.AddListener(ContactClick);
        buttonPrivacyPolicy.onClick.AddListener(PrivacyPolicyClick);
        buttonRules.onClick.AddListener(RulesClick);

        buttonLogout.onClick.AddListener(LogoutClick);

        buttonRegister.onClick.AddListener(RegisterClick);
        buttonLogin.onClick.AddListener(LoginClick);

        buttonStart.onClick.AddListener(StartClick);
    }

    private void BackClick() {
        Singleton<SceneChangeManager>.Instance.BackScene();
    }

    private void MusicSwitch() {
        SetMusicMute();
    }

    /// <summary>
    /// Dispatches on the GameObject name of the clicked button, so a renamed button silently stops
    /// matching; unknown names do nothing.
    /// </summary>
    public void OnButtonClick(Button button) {
        switch (button.name) {
            case "ButtonHome":
                TabHomeClick();
                break;
            case "ButtonBag":
                BagButtonClick();
                break;
            case "ButtonBookmark":
                BookmarkButtonClick();
                break;
            case "ButtonIAP":
                IAPButtonClick();
                break;
            case "ButtonSetting":
                SettingButtonClick();
                break;
            case "ButtonContactUs":
                Application.OpenURL(contactUsUrl);
                break;
        }
    }

    private void TabHomeClick() {
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
    }

    /// <summary>
    /// The scene changes only when the token check reports success; a failed check is ignored here,
    /// and the first callback is an empty start hook.
    /// </summary>
    private void BagButtonClick()
    {
        TokenManager.CheckToken(() => { }, (bool success, string msg) => {
                if (success) {
                    Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.BACKPACK_SCENE);
                }
            }, null, string.Empty);        
    }

    /// <summary>
    /// Same token-gated pattern as BagButtonClick, but passes null instead of an empty start
    /// callback.
    /// </summary>
    private void BookmarkButtonClick()
    {
        TokenManager.CheckToken(null, (bool success, string msg) => {
                if (success) {
                    Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.BOOKMARK_SCENE);
                }
            }, null, string.Empty);        
    }

    /// <summary>
    /// Enters the room only if the random product exists and has a device number; otherwise nothing
    /// happens.
    /// </summary>
    private void PlayButtonClick() {
        Product bean = ProductManager.GetRandomBean();
        if (bean != null && !string.IsNullOrEmpty(bean.deviceNo)) {
            RoomManager.GetRoom().bean = bean;
            AppsFlyerHandler.QuickStart();
            Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.ROOM_SCENE);
        }
    }

    /// <summary>
    /// Token-gated like the bag tab, leading to the recharge scene.
    /// </summary>
    private void IAPButtonClick()
    {
        TokenManager.CheckToken(null, (bool success, string msg) => {
                if (success) {
                    Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.RECHARGE_SCENE);
                }
            }, null, string.Empty);        
    }

    private void SettingButtonClick()
    {        
    } 

    private void ShowZendeskHelpCenter() {
        ZendeskController zendeskController = Singleton<ZendeskController>.Instance.Init();
        zendeskController.ShowHelpCenterWithOptions();
    }
        
    private void ContactClick() {
        Application.OpenURL(contactUsUrl);
    }

    /// <summary>
    /// Acts only for ButtonYes. Both email warnings are hidden first. The request is sent only when
    /// both fields are non-empty and the email matches the pattern, while the missing-field
    /// warnings below are refreshed on every submit. Example: an empty username with a valid email
    /// skips the request and shows warningMissingUsername.
    /// </summary>
    private void SubmitZendeskForm(PopupView popup, Button button) {
        if (button.name == "ButtonYes") {
            UserZendeskRegisterFormPopupView zendeskFormPopupView = popup as UserZendeskRegisterFormPopupView;
            zendeskFormPopupView.warningSameEmail.SetActive(false);
            zendeskFormPopupView.warningInvalidEmailFormat.SetActive(false);

            if (zendeskFormPopupView.textUsername.text != string.Empty && zendeskFormPopupView.textemail.text != string.Empty) {
                string emailMatchPattern = null;
                emailMatchPattern = @"^([0-9a-zA-Z]([-\.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
                if (Regex.IsMatch(zendeskFormPopupView.textemail.text, emailMatchPattern)) {
                    // The start callback shows a loading tip. The result callback dismisses it,
                    // shows the duplicate-email warning when the error text equals that fixed
                    // message, and on success closes the popup and opens the contact page.
                    ZendeskManager.registerZendeskUserInfo(zendeskFormPopupView.textUsername.text, zendeskFormPopupView.textemail.text, () => {
                        TipManager.Instance().ShowLoading(string.Empty);
                    }, (bool success, string errorInfo) => {
                        TipManager.Instance().DismissLoading();
                        if (errorInfo == "Email已存在") {
                            zendeskFormPopupView.warningSameEmail.SetActive(true);
                        }
                        if (success) {
                            zendeskFormPopupView.Close();
                            ContactClick();
                        }
                    });
                }
                else {
                    zendeskFormPopupView.warningInvalidEmailFormat.SetActive(true);
                }
            }

            if (zendeskFormPopupView.textUsername.text == string.Empty) {
                zendeskFormPopupView.warningMissingUsername.SetActive(true);
            }
            else {
                zendeskFormPopupView.warningMissingUsername.SetActive(false);
            }

            if (zendeskFormPopupView.textemail.text == string.Empty) {
                zendeskFormPopupView.warningMissingEmail.SetActive(true);
            }
            else {
                zendeskFormPopupView.warningMissingEmail.SetActive(false);
            }
        }
    }

    public void PrivacyPolicyClick() {
        // Privacy and rules share the single web view: the page is loaded first, then the view is
        // shown.
        webView.LoadUrl("https://site.example/policy/");
        webView.ShowUiWebView();
    }

    public void RulesClick() {
        webView.LoadUrl("https://site.example/tnc/");
        webView.ShowUiWebView();
    }

    /// <summary>
    /// Setting isXptCreate to true makes WebView_WebViewLoginCallback log the later result as a
    /// create; the register URL is built from the device uuid.
    /// </summary>
    private void RegisterClick() {
        webView.LoadUrl(URLManager.GetWebRegisterUrl(AppBridgeHelper.appInfo.uuid));
        webView.ShowUiWebView();
        AppsFlyerHandler.XptCreate();

        Singleton<GoogleAnalyticsController>.Instance.LogEvent("XPT_create");
        Singleton<GoogleAnalyticsController>.Instance.isXptCreate = true;
    }

    /// <summary>
    /// Setting isXptCreate to false makes the later result be logged as a login.
    /// </summary>
    private void LoginClick() {
        webView.LoadUrl(URLManager.GetWebLoginUrl(AppBridgeHelper.appInfo.uuid));
        webView.ShowUiWebView();
        AppsFlyerHandler.XptLogin();

        Singleton<GoogleAnalyticsController>.Instance.LogEvent("XPT_login");
        Singleton<GoogleAnalyticsController>.Instance.isXptCreate = false;
    }

    /// <summary>
    /// Has the popup button handler signature so VistorStart can attach it to the expired-login
    /// confirm popup.
    /// </summary>
    private void XPTLoginClick(PopupView popup, Button button) {
        LoginClick();
    }

    private void LogoutClick() {
        Logout();
    }

    /// <summary>
    /// Guest entry: runs the device-uuid login path and logs a guest login event.
    /// </summary>
    private void StartClick() {
        VistorStart();

        Singleton<GoogleAnalyticsController>.Instance.LogEvent("Guest_login");
    }
    #endregion

    #region Custom Function
    /// <summary>
    /// newValue is the muted state: true shows OffImage with the overlay, false shows OnImage and
    /// hides the overlay.
    /// </summary>
    private void ChangeMusicIconSwitch(bool newValue) {
        if (newValue) {
            imageSound.sprite = OffImage;
            musicIconClose.gameObject.SetActive(true);
        }
        else {
            imageSound.sprite = OnImage;
            musicIconClose.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// An empty or null user id is treated as a visitor.
    /// </summary>
    public void Init() {
        ChangeMusicIconSwitch(AudioManager.Instance().isMusicMute);
        if (string.IsNullOrEmpty(UserManager.GetUser().userId)) {
            vistorView.SetActive(true);
            aboutView.SetActive(false);
        }
        else {
            vistorView.SetActive(false);
            aboutView.SetActive(true);
        }
    }

    /// <summary>
    /// Flips the current mute flag and updates the icon from the value SetMusicMute returns.
    /// </summary>
    public void SetMusicMute() {
        ChangeMusicIconSwitch(AudioManager.Instance().SetMusicMute(!AudioManager.Instance().isMusicMute));
    }

    #region Event

    /// <summary>
    /// Runs after logout completes: shows a localized tip and returns to the home scene.
    /// </summary>
    public void Logout() {
        UserManager.Logout(() => {
            TipManager.Instance().showTip(I2.Loc.LocalizationManager.GetTermTranslation("LogoutSuccess"));
            Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
        });
    }

    /// <summary>
    /// On success the loading tip stays up until GetUserInfo dismisses it; on failure it is
    /// dismissed here. Error 10008 opens a confirm popup whose button starts the web login, and any
    /// other error shows a localized message. The guest-login attribution call is made once the
    /// request call returns, whatever the outcome.
    /// </summary>
    public void VistorStart() {
        UserManager.RegisterOrLoginUser(AppBridgeHelper.appInfo.uuid, () => {
            TipManager.Instance().ShowLoading(string.Empty);
        }, (success , error) => {
            if (success) {
                GetUserInfo();
            }
            else {
                TipManager.Instance().DismissLoading();
                if (error == EMErrorCode.API_RESPONSE_ERROR_10008) {
                    ConfirmPopupView popupView = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ConfirmPopup) as ConfirmPopupView;
                    popupView.title = LocalizationManager.GetTermTranslation("LoginExpire");
                    popupView.message = LocalizationManager.GetTermTranslation("LoginExpireMsg");
                    popupView.buttonText = LocalizationManager.GetTermTranslation("Login");
                    popupView.onButtonClick = XPTLoginClick;
                }
                else {
                    TipManager.Instance().showTip(Localizable.GetErrorString(error));
                }
            }
        });
        AppsFlyerHandler.GuestLogin();
    }

    /// <summary>
    /// Stores the web login response, then runs the same device login path as a guest start.
    /// </summary>
    public void SetAccRef(object response) {
        UserManager.SetUserLoginInfo(response);
        VistorStart();
    }

    /// <summary>
    /// Dismisses the loading tip left by VistorStart. On success it switches to the signed-in panel
    /// and moves to the user info scene; on failure it shows the error only if the error is
    /// non-empty.
    /// </summary>
    private void GetUserInfo() {
        UserManager.GetUserInfo(() => {            
        }, (bool success, string error) => {
            TipManager.Instance().DismissLoading();
            if (success) {
                vistorView.SetActive(false);
                aboutView.SetActive(true);
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.USER_INFO_SCENE);
            }
            else {
                if (!string.IsNullOrEmpty(error)) {
                    TipManager.Instance().showTip(error);
                }
            }
        });
    }
    #endregion
    #endregion
}
