/*
 * Opens popups by instantiating prefabs from Resources, and turns broadcast error codes into error
 * popups. Awake subscribes to the error event and OnDestroy removes the handler, so each error
 * raised while this object exists opens a new popup. OpenPopup maps the type to a prefab name
 * under Prefabs/Popup/, loads it, creates a fresh instance on every call and returns its
 * PopupView. Callers cast that view to the concrete type and fill in the title, message and button
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupController : Singleton<PopupController>
{
    /// <summary>
    /// 彈跳視窗種類
    /// </summary>
    public enum PopupType
    {
        /// <summary>
        /// Every value other than None needs a matching case in GetPrefabName and a prefab of that
        /// name in the Resources popup folder; a type without a case gets an empty name.
        /// </summary>
        None = 0,               // (空)
        ConfirmPopup,           // 通用彈跳視窗
        YesNoPopup,             // 通用彈跳視窗2
        GroupPopup,             // 選物件彈跳視窗
        LoginPopup,             // 自動登入彈跳視窗
        XPointPopup,            // X點彈跳視窗
        TutorialPopup,          // 教學彈跳視窗
        ItemDetailsPopUp,                // 個人_背包_物品詳細介面
        BagRecyclePopUp,                 // 個人_背包_回收介面
        BuyAndRecycleSuccessPopUp,       // 個人_背包_兌換写真、回收成功
        BuyMCoinConfirmPopup,            // 儲值v點彈跳視窗
        UserZendeskRegisterFormPopup,    // 意見回饋
        ShippingOrderDetailsPopUp,       // 個人_物流
        OverLimitPopup,                  // 超過當日限制
        XPointErrorPopup,
    }

    private const string path = "Prefabs/Popup/";

    public void Init()
    {

    }

    private void Awake()
    {
        SimpleBroadcastEvent.eventOnReceiveErrorMessage += OnReceiveErrorMessage;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        SimpleBroadcastEvent.eventOnReceiveErrorMessage -= OnReceiveErrorMessage;
    }

    private void OnReceiveErrorMessage(EMErrorCode errorCode)
    {
        // Code 10008 shows a login-expired popup; its button logs out and, in the callback given
        // to Logout, dismisses the loading indicator and changes to the home scene.
        if(errorCode == EMErrorCode.API_RESPONSE_ERROR_10008)
        {
            var popup = Instance.OpenPopup(PopupType.ConfirmPopup) as ConfirmPopupView;
            popup.title = I2.Loc.LocalizationManager.GetTermTranslation("LoginExpire", true, 0, true, false, null, null);
            popup.message = I2.Loc.LocalizationManager.GetTermTranslation("LoginExpireMsg", true, 0, true, false, null, null);
            // This code is not VIDEO_CONNECT_ERROR, so the common close label is used.
            popup.buttonText = GetErrorButtonText(errorCode);
            popup.onButtonClick = (view, button) =>
            {
                UserManager.Logout(() =>
                {
                    TipManager.Instance().DismissLoading();
                    SceneChangeManager.Instance.ChangeScene(SceneState.HOME_SCENE);
                });
            };
        }
        else if(errorCode == EMErrorCode.SERVER_ERROR_80051)
        {
            // Code 80051 opens the XPoint error popup with only a title and a Close label; no
            // message is set here.
            var popup = OpenPopup(PopupType.XPointErrorPopup) as XPointErrorPopupView;
            popup.title = I2.Loc.LocalizationManager.GetTermTranslation("Caution", true, 0, true, false, null, null);
            popup.buttonText = I2.Loc.LocalizationManager.GetTermTranslation("Close", true, 0, true, false, null, null);
        }
        else
        {
            // Every other code gets a plain confirm popup whose texts come from the three lookups
            // below.
            var popup = OpenPopup(PopupType.ConfirmPopup) as ConfirmPopupView;
            popup.title = GetErrorTitle(errorCode);
            popup.message = GetErrorMessage(errorCode);
            popup.buttonText = GetErrorButtonText(errorCode);
        }
    }

    public PopupView OpenPopup(PopupType type)
    {
        GameObject popupObj = Resources.Load(path + GetPrefabName(type)) as GameObject;
        // Returns null when nothing loads from the path, and the caller also gets null when the
        // instance has no PopupView component.
        if (popupObj == null) return null;
        var popup = Instantiate(popupObj.gameObject);
        return popup.GetComponent<PopupView>();
    }

    /// <summary>
    /// Only VIDEO_CONNECT_ERROR has its own title, message and button strings; every other code
    /// falls back to the common ones.
    /// </summary>
    private string GetErrorTitle(EMErrorCode errorCode)
    {
        switch (errorCode)
        {
            case EMErrorCode.VIDEO_CONNECT_ERROR: return Localizable.GetString(EMLanguage.videoConnectError);
            default: return Localizable.GetString(EMLanguage.commonError);
        }
    }

    private string GetErrorMessage(EMErrorCode errorCode)
    {
        switch (errorCode)
        {
            case EMErrorCode.VIDEO_CONNECT_ERROR: return Localizable.GetString(EMLanguage.videoConnectErrorDescription);
            default: return Localizable.GetString(EMLanguage.commonErrorDescription);
        }
    }

    private string GetErrorButtonText(EMErrorCode errorCode)
    {
        switch (errorCode)
        {
            case EMErrorCode.VIDEO_CONNECT_ERROR: return Localizable.GetString(EMLanguage.videoConnectErrorCloseButtonContext);
            default: return Localizable.GetString(EMLanguage.commonErrorCloseButtonContext);
        }
    }

    private string GetPrefabName(PopupType type)
    {
        switch (type)
        {
            case PopupType.ConfirmPopup: return "ConfirmPopupView";
            case PopupType.YesNoPopup: return "YesNoPopupView";
            case PopupType.GroupPopup: return "GroupPopupView";
            case PopupType.LoginPopup: return "LoginPopupView";
            case PopupType.XPointPopup: return "XPointPopupView";
            case PopupType.TutorialPopup: return "TutorialPopupView";
            case PopupType.ItemDetailsPopUp: return "ItemDetailsPopUpView";
            case PopupType.BagRecyclePopUp: return "BagRecyclePopUpView";
            case PopupType.BuyAndRecycleSuccessPopUp: return "BuyAndRecycleSuccessPopUpView";
            case PopupType.BuyMCoinConfirmPopup: return "BuyMCoinConfirmPopupView";
            case PopupType.UserZendeskRegisterFormPopup: return "UserZendeskRegisterFormPopupView";
            case PopupType.ShippingOrderDetailsPopUp: return "ShippingOrderDetailsPopUpView";
            case PopupType.OverLimitPopup: return "OverLimitPopupView";
            case PopupType.XPointErrorPopup: return "XPointErrorPopupView";
            // None and unmapped types give an empty name, which leaves only the folder path to
            // load.
            default: return string.Empty;
        }
    }
}
