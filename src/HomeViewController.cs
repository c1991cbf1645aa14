/*
 * Runs the home screen. On start it turns off multi-touch, creates a web view whose closing
 * refreshes unread mail and user info, starts background music, shows a tutorial popup on first
 * open, and hides the store button in hidden mode. Update binds a pending partner whenever
 * ProductManager.partnerId is set, with a flag so only one bind request runs at a time. Buttons
 * are routed by GameObject name, and most check the token before changing scene. A successful
 * user-info refresh sets needRefreshGroupingList, which the category views pick up on their next
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeViewController : BaseViewController
{
    /// <summary>
    /// Set while a bind request is in flight, so the per-frame polling does not send duplicates.
    /// </summary>
    private bool bindingPartner;
    public Transform debugContent;
    public BoxCollider2D boxCollider;
    public RectTransform rtContent;
    public RectTransform rtCategoryHead;

    public BannerViewController bannerViewController;
    public CategoryViewController categoryViewController;
    public CategoryViewController categoryHeadViewController;
    public ProductViewController productViewController;

    public Button buttonStore;

    public Image imageUnread;
    /// <summary>
    /// Write-only. Any positive count shows the unread badge, and zero or less hides it.
    /// </summary>
    private int unread
    {
        set
        {
            imageUnread.gameObject.SetActive(value > 0);
        }
    }
    private UiWebView webView; 
    protected override void Start()
    {
        base.Start();
        Input.multiTouchEnabled = false;
        // The web view lives on its own new GameObject. Its close callback refreshes data that may
        // have changed while it was open.
        webView = new GameObject("UiWebView").AddComponent<UiWebView>();
        webView.webViewDidClosedCallback += WebView_WebViewDidClosedCallback;

        // Reapplies the stored mute state before starting the track.
        AudioManager.Instance().SetMusicMute(AudioManager.Instance().isMusicMute);
        AudioManager.Instance().PlayMusic("bgm_01", false);

        if (ProductManager.CheckFirstOpenApp())
        {
            PopupView popupView =
                Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.TutorialPopup);
            popupView.onButtonClick = OnPopupButtonClick;
        }
        RefreshUnreadMail();
        
        buttonStore.gameObject.SetActive(!VersionHelper.hiddenMode);

        // A flag on the analytics singleton limits this screen log to the first home start while
        // that instance holds the flag.
        if(!Singleton<GoogleAnalyticsController>.Instance.firstOpenedHome) {
            Singleton<GoogleAnalyticsController>.Instance.LogScreen("Splash_Screen",GetType().ToString());
            Singleton<GoogleAnalyticsController>.Instance.firstOpenedHome =true;
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame. BindPartner clears partnerId after either outcome, which stops the
        // polling.
        if(!string.IsNullOrEmpty(ProductManager.partnerId))
        {
            BindPartner();
        }
    }

    private void InitWebView()
    {
    }

    private void WebView_WebViewDidClosedCallback()
    {
        RefreshUnreadMail();
        RefreshUserInfo();
    }

    public void BindPartner()
    {
        // Skips while a bind is running or no user is logged in. partnerId stays set in that case,
        // so a later frame tries again.
        if (bindingPartner || !UserManager.hasLogin)
            return;
        bindingPartner = true;
        UserManager.BindPartner(null, (success, error) =>
        {
            if(success)
            {
                RefreshUserInfo();
            }
            else
            {
                TipManager.Instance().showTip(error);
            }
            ProductManager.partnerId = string.Empty;
            bindingPartner = false;
        });
    }

    public void RefreshUnreadMail()
    {
        // Without a user id, the badge is hidden and no request is sent.
        if (string.IsNullOrEmpty(UserManager.GetUser().userId))
        {
            unread = 0;
            return;
        }

        UserManager.GetUnreadMailCount(null, (success, error) =>
        {
            if(success)
            {
                unread = UserManager.GetUser().unreadMailCount;
            }
            else
            {
                TipManager.Instance().showTip(error);
            }
        });
    }

    public void RefreshUserInfo()
    {
        if (string.IsNullOrEmpty(UserManager.GetUser().userId))
        {
            return;
        }

        UserManager.GetUserInfo(() =>
        {
            // The loading overlay opens when the request starts and is closed in the result
            // callback on both outcomes.
            TipManager.Instance().ShowLoading(string.Empty);
        }, (success, content) =>
        {
            TipManager.Instance().DismissLoading();
            if (success)
            {
                // Category views see this flag in their Update and fetch the grouping list again.
                ProductManager.needRefreshGroupingList = true;
            }
            else
            {
                TipManager.Instance().showTip(content);
            }
        });
    }

    public void OnButtonClick(Button button)
    {
        switch (button.name)
        {
            case "ButtonShop":
                ShopButtonClick();
                break;
            case "ButtonMail":
                MailButtonClick();
                break;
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
            case "ButtonDebug":
                DebugButtonClick();
                break;
        }
    }

    void DebugButtonClick()
    {

    }

    //XPoint
    void ShopButtonClick()
    {
        TokenManager.CheckToken(null, (succ, msg) =>
        {
            if (succ)
            {
                // A bound account gets a shop nonce, and the returned content is used to build the
                // store URL that is opened. Otherwise a popup opens, and a successful account
                // switch there reloads the home scene.
                if(UserManager.GetUser().isXptBinded)
                {
                    UserManager.CreateShopNonce(() =>
                    {
                        TipManager.Instance().ShowLoading(string.Empty);
                    }, (success, content) =>
                    {
                        TipManager.Instance().DismissLoading();
                        if (success)
                        {
                            AppsFlyerHandler.XptShop();
                            Singleton<GoogleAnalyticsController>.Instance.LogEvent("Open_XPT_shop");
                                UnityEngine.Application.OpenURL(URLManager.GetStoreUrl(content));
                        }
                        else
                        {
                            TipManager.Instance().showTip(content);
                        }
                    });
                }
                else
                {
                    XPointPopupView xptPopupView = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.XPointPopup) as XPointPopupView;
                    xptPopupView.onSwitchSuccessCallback = OnXPointSwitchAccountSuccessCallback;
                }
            }
        }, null, "STORETYPE");
    }

    private void OnXPointSwitchAccountSuccessCallback()
    {
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
    }

    void MailButtonClick()
    {
        TokenManager.CheckToken(null, (succ, msg) =>
        {
            if (succ)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.MAIL_SCENE);
            }
        });
    }

    void TabHomeClick()
    {
        // On the home screen, the home tab reloads the product list in place.
        productViewController.RefreshData();
    }
    void BagButtonClick()
    {
        TokenManager.CheckToken(null, (success, msg) =>
        {
            if (success)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.BACKPACK_SCENE);
            }
        });
    }
    void BookmarkButtonClick()
    {
        TokenManager.CheckToken(null, (success, msg) =>
        {
           if (success)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.BOOKMARK_SCENE);
            }
        });
    }
    void IAPButtonClick()
    {
        TokenManager.CheckToken(null, (success, msg) =>
        {
            if (success)
            {
                var param = new System.Collections.Generic.Dictionary<string,string>();
                param.Add("EnterPaymentSource","home");
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("IAP_shop", param);
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.RECHARGE_SCENE);
            }
        });
    }

    void SettingButtonClick()
    {
        // As on the bookmark screen: a valid token goes to user info and anything else to
        // settings.
        TokenManager.CheckToken(null, (success, msg) =>
        {
            if(success)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.USER_INFO_SCENE);
            }
            else
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.SETTING_SCENE);
            }
        }, null, "SETTINGTYPE");
    }

    void OnPopupButtonClick(PopupView popup, Button button)
    {
        // The tutorial popup is recognised by its GameObject name. Only ButtonYes logs the event
        // and opens the tutorial page in the web view; other buttons do nothing here.
        if (popup.gameObject.name.ToLower().Contains("tutorial"))
        {
            if (button.name == "ButtonYes")
            {
                System.Collections.Generic.Dictionary<string,string> param = new System.Collections.Generic.Dictionary<string, string>();
                param.Add("EnterTutorialSource", "first_open");
                Singleton<GoogleAnalyticsController>.Instance.LogEvent("Watch_tutorial", param);
                webView.LoadUrl("https://www.app-site.example/tutorials");
                webView.ShowUiWebView();
            }

        }
    }
}
