/*
 * Profile screen that shows the user's id, coin balance, loyalty points and default address, and
 * links to other scenes. Awake binds the buttons, creates a web view object for the tutorial, and
 * starts GetData. When the user fetch completes, GetXpoint runs next if points are bound, so the
 * loading indicator lasts across both requests. Tab buttons are routed by GameObject name in
 * OnButtonClick, and some of them check the token before changing scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using I2.Loc;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class UserInfoViewController : BaseViewController
{
    public RectTransform rtContent;

    public Text textId;
    public Text textCoin;

    public Text textXpt;
    public Text textAddress;


    public Button buttonBack;

    public Button buttonRecharge;
    public Button buttonBindXpt;
    public Image imageXptBg;
    public Button buttonAddressDetail;
    public Button buttonGameRecord;
    public Button buttonShippingOrder;
    public Button buttonGameTeaching;
    public Button buttonGameSetting;
    private UiWebView uiWeb;
    private UiWebView webView;

    private void Awake()
    {
        BindingClick();
        InitWebView();
        Init();
    }



    protected override void Start()
    {
        base.Start();
        // Logs a screen view named "Profile_Screen", tagged with this class's type name.
        GoogleAnalyticsController.Instance.LogScreen("Profile_Screen", this.GetType().ToString());
    }

    #region  ButtonClick

    private void BindingClick()
    {
        buttonBack.onClick.AddListener(JumpBack);

        buttonRecharge.onClick.AddListener(JumpRecharge);
        buttonBindXpt.onClick.AddListener(BindXpt);

        buttonAddressDetail.onClick.AddListener(JumpToAddressManager);
        buttonGameRecord.onClick.AddListener(JumpToGameRecord);
        buttonShippingOrder.onClick.AddListener(JumpToShippingOrder);
        buttonGameTeaching.onClick.AddListener(OpenGameTeachingWebView);
        buttonGameSetting.onClick.AddListener(JumpToGameSetting);
    }

    /// <summary>
    /// Opens the point-binding popup. After a login or an account switch, the profile scene is
    /// reloaded so it shows the new binding.
    /// </summary>
    public void BindXpt()
    {
        XPointPopupView xPointPopupView = PopupController.Instance.OpenPopup(PopupController.PopupType.XPointPopup) as XPointPopupView;
        xPointPopupView.onLoginSuccessCallback = ReloadScene;
        xPointPopupView.onSwitchSuccessCallback = ReloadScene;
    }

    void ReloadScene()
    {
        SceneChangeManager.Instance.ChangeScene(SceneState.USER_INFO_SCENE);
    }

    public void JumpRecharge()
    {
        SceneChangeManager.Instance.ChangeScene(SceneState.RECHARGE_SCENE);
    }

    public void JumpBack()
    {
        SceneChangeManager.Instance.BackScene();
    }

    public void JumpToAddressManager()
    {
        SceneChangeManager.Instance.ChangeScene(SceneState.ADDRESS_LIST_SCENE);
    }
    public void JumpToGameRecord()
    {
        SceneChangeManager.Instance.ChangeScene(SceneState.GAME_RECORD_SCENE);
    }
    public void JumpToShippingOrder()
    {
        SceneChangeManager.Instance.ChangeScene(SceneState.SHIPPING_ORDER_SCENE);
    }

    public void JumpToGameSetting()
    {
        SceneChangeManager.Instance.ChangeScene(SceneState.SETTING_SCENE);
    }

    #endregion

    /// <summary>
    /// Logs a tutorial event whose source is "user_info", then loads the tutorial page into the web
    /// view made in InitWebView and shows it.
    /// </summary>
    public void OpenGameTeachingWebView()
    {
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("EnterTutorialSource", "user_info");
        GoogleAnalyticsController.Instance.LogEvent("Watch_tutorial", eventParams);
        uiWeb.LoadUrl("https://www.clawgame.example/tutorials");
        uiWeb.ShowUiWebView();
    }

    private void InitWebView()
    {
        // The web view lives on its own new GameObject, separate from this screen's hierarchy.
        uiWeb = new GameObject("UiWebView").AddComponent<UiWebView>();
    }


    public void Init()
    {
        GetData();
    }

    /// <summary>
    /// When points are bound, the points text and its background are shown and the bind button is
    /// hidden; otherwise the reverse.
    /// </summary>
    public void BindingData()
    {
        textId.text = UserManager.GetUser().userId;
        textCoin.text = UserManager.GetUser().mCoin.ToString();

        buttonBindXpt.gameObject.SetActive(!UserManager.GetUser().isXptBinded);
        textXpt.gameObject.SetActive(UserManager.GetUser().isXptBinded);
        imageXptBg.enabled = UserManager.GetUser().isXptBinded;

        // The first address is the fallback, and any address flagged as default replaces it; if
        // several are flagged, the last one wins. A null or empty list leaves the address text
        // unchanged.
        if (UserManager.GetUser().addresses != null && UserManager.GetUser().addresses.Count > 0)
        {
            textAddress.text = UserManager.GetUser().addresses[0].address;
            foreach (Address address in UserManager.GetUser().addresses)
            {
                if (address.isDefault)
                    textAddress.text = address.address;
            }
        }
    }

    public void GetData()
    {
        // The first callback runs when the request starts and shows the loading indicator. The
        // second gets the success flag and an error message.
        UserManager.GetUserInfo(() =>
        {
            TipManager.Instance().ShowLoading();
        }, (success, error) =>
        {
            // When points are bound, the loading indicator is left up for GetXpoint to dismiss, so
            // one indicator spans both requests.
            if (UserManager.GetUser().isXptBinded)
                GetXpoint();
            else
                TipManager.Instance().DismissLoading();

            if (success)
                BindingData();
            else if (!string.IsNullOrEmpty(error))
                TipManager.Instance().showTip(error);
        });
    }

    public void GetXpoint()
    {
        UserManager.GetUserXpt(() =>
        {
            TipManager.Instance().ShowLoading();
        }, (success, error) =>
        {
            TipManager.Instance().DismissLoading();
            // The points text changes only on success, so a failed fetch keeps the earlier value.
            if (success)
                textXpt.text = UserManager.GetUser().xPoint.ToString();
            else if (!string.IsNullOrEmpty(error))
                TipManager.Instance().showTip(error);
        });
    }

    public void OnButtonClick(Button button)
    {
        // The match is on the button's GameObject name, so renaming a tab button in the scene
        // breaks its route silently; names not listed do nothing.
        switch (button.name)
        {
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
        }
    }

    #region 按键操作

    private void TabHomeClick()
    {
        SceneChangeManager.Instance.ChangeScene(SceneState.HOME_SCENE);
    }

    private void BagButtonClick()
    {
        // The scene changes only if the token check reports success; on failure nothing happens
        // here.
        TokenManager.CheckToken(() =>
        {

        }, (success, msg) =>
        {
            if (success)
            {
                SceneChangeManager.Instance.ChangeScene(SceneState.BACKPACK_SCENE);
            }
        });
    }

    private void BookmarkButtonClick()
    {
        TokenManager.CheckToken(null, (success, msg) =>
        {
            if (success)
            {
                SceneChangeManager.Instance.ChangeScene(SceneState.BOOKMARK_SCENE);
            }
        });
    }

    private void PlayButtonClick()
    {
        // The room scene reads the chosen product from RoomManager, so it is stored before the
        // scene change. A product with no device number is skipped because the video and room need
        // it.
        Product bean = ProductManager.GetRandomBean();
        if (bean != null && !string.IsNullOrEmpty(bean.deviceNo))
        {
            RoomManager.GetRoom().bean = bean;
            AppsFlyerHandler.QuickStart();
            SceneChangeManager.Instance.ChangeScene(SceneState.ROOM_SCENE);
        }
    }

    private void IAPButtonClick()
    {
        TokenManager.CheckToken(null, (success, msg) =>
        {
            if (success)
            {
                SceneChangeManager.Instance.ChangeScene(SceneState.RECHARGE_SCENE);
            }
        });
    }

    private void SettingButtonClick()
    {
        // Fetches the profile again instead of changing scene.
        GetData();
    }

    #endregion
}
