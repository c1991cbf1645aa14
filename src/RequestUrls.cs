/*
 * Holds endpoint path constants and builds full URLs from a host and a path. GetApiUrl inserts the
 * permission segment and a version segment, GetWebUrl joins host and path directly, and
 * GetLocalApiUrl does the same with an optional mock segment. All three add an http scheme when
 * the result does not already contain one, and the private IS_MOCK switch selects the mock forms.
 */
using System;

public class RequestUrls
{
    #region API String
    /// <summary>
    /// Fixed segments that GetApiUrl places between the host and the endpoint path;
    /// API_VERSION_MOCK replaces API_VERSION in mock mode.
    /// </summary>
    public const string API_PERMISSION = "public";
    public const string API_VERSION = "v1";
    public const string API_VERSION_MOCK = "mock";
    public const string GAME_TEACHING_URL = "https://www.clawgame.example/tutorials";

    //会员
    public const string API_REGISTER_USER = "registerUser";
    public const string API_LOGIN_USER = "loginUser";
    public const string API_REGISTER_OR_LOGIN_USER = "registerOrLoginUser";
    public const string API_REFRESH_TOKEN = "refreshToken";
    public const string API_GET_USER_INFO = "getUserInfo";
    public const string API_SET_DEFAULT_ADDRESS = "setDefaultAddress";
    public const string API_UPDATE_ADDRESS = "updateUserAddressBySlot";

    //Shop/購買
    public const string API_GET_PRODUCT_LIST = "getMCoinProductList";
    public const string API_VERIFY_RECEIPT = "verifyReceipt";
    public const string API_GET_USER_PURCHASE = "getUserPurchase";
    public const string API_GET_USER_XPT = "wrapperGetXPT";
    public const string API_GET_UNREAD_MAIL_COUNT = "getUnreadMailCount";
    public const string API_SHOP_CREATE_NONCE = "shopCreateNonce";

    //問題反饋
    public const string API_GET_MAIL_LIST = "getMailList";
    public const string API_GET_MAIL_CONTENT = "getMailContent";
    public const string API_CLAIM_MAIL_ATTACHMENT = "claimMailAttachment";
    public const string API_DELETE_MAIL = "deleteMail";
    public const string API_DELETE_ALL_MAIL = "deleteAllMail";

    //背包 配送
    public const string API_SHIPPING_ORDER_CREATE = "wrapperShipProduct";
    public const string API_LOCAL_GET_BAG_LIST_ALL = "base/bag/all";
    public const string API_LOCAL_GET_BAG_LIST_SEND = "base/bag/page";
    public const string API_LOCAL_GET_BAG_LIST_ELECTRON = "base/bag/cashCoupon";
    public const string API_LOCAL_GET_BAG_DETAIL = "base/bag/item";
    public const string API_LOCAL_BAG_ORDER_CREATE = "base/bag/order";
    public const string API_LOCAL_BAG_ORDER_CREATE_ELECTRON = "base/bag/cashCoupon/order";
    public const string API_LOCAL_BAG_ORDER_XPT = "base/bag/xpt";
    public const string API_LOCAL_GET_SHIPPING_ORDER_LIST = "base/bag/orderPage";


    //WEB api
    public const string API_WEB_LOGIN_XPT = "web/mighty/loginwithxpt";
    public const string API_WEB_REGISTER_XPT = "web/mighty/registeracc";
    public const string API_WEB_BIND_XPT_LOGIN = "web/mighty/bindloginxptacc";
    public const string API_WEB_BIND_XPT_REGISTER = "web/mighty/bindregisterxptacc";
    public const string API_WEB_STORE = "web/shop/openshoppost";
    public const string API_EXCHANGE_CODE = "redeem/index.html";

    //Local api
    public const string API_GET_BANNER_IMAGE = "banner";
    public const string API_GET_HOME_PRODUCT_LIST = "base/product/page";
    public const string API_GET_HOME_CATEGORY_LIST = "base/category/page";
    public const string API_GET_RECODE_LIST = "base/game/getGrabDollGameByUserId";
    public const string API_GET_HOME_GROUPING_LIST = "base/categoryGroup/page";
    public const string API_GET_HOME_SEARCH_PRODUCT = "base/product/search";
    /// <summary>
    /// Ends in a slash, unlike the other paths, so whatever a caller appends follows it directly.
    /// </summary>
    public const string API_GET_ROOM_PRODUCT = "base/product/";
    public const string API_GET_BOOKMARK_PRODUCT = "base/product/getUserkeepProductNo";
    public const string API_CHECK_IS_ZENDESK_USER = "checkIsZendeskUserRegistered";
    public const string API_REGISTER_ZENDESK_USER = "registerZendeskUserInfo";
    public const string API_BIND_PARTNER = "bindPartner";
    public const string API_GET_BIND_PARTNER_URL = "web/link/getua";
#endregion
#region Public Function
    /// <summary>
    /// False here, so GetApiUrl and GetLocalApiUrl return their normal forms; GetWebUrl never reads
    /// it.
    /// </summary>
    static bool IS_MOCK = false;
    public static string GetApiUrl(string httpHost, string url)
    {
        string result = string.Format("{0}/{1}/{2}/{3}", httpHost, API_PERMISSION, API_VERSION, url);

        if (IS_MOCK)
        {
            // In mock mode the version segment becomes mock, giving
            // gamehost/public/mock/getUserInfo.
            result = string.Format("{0}/{1}/{2}/{3}", httpHost, API_PERMISSION, API_VERSION_MOCK, url);
        }
        if (!result.ToLower().Contains("http") && !result.ToLower().Contains("https"))
        {
            result = "http://" + result;
        }
        return result;
    }

    public static string GetWebUrl(string httpHost, string url)
    {
        // No permission or version segment: host gamehost and API_WEB_STORE give
        // gamehost/web/shop/openshoppost before the scheme step.
        string result = string.Format("{0}/{1}", httpHost, url);
        if (!result.ToLower().Contains("http") && !result.ToLower().Contains("https"))
        {
            result = "http://" + result;
        }
        return result;
    }

    public static string GetLocalApiUrl(string httpHost, string url)
    {
        // Same join as GetWebUrl; mock mode inserts mock between host and path, for example
        // gamehost/mock/banner for API_GET_BANNER_IMAGE.
        string result = string.Format("{0}/{1}", httpHost, url);
        if (IS_MOCK)
        {
            result = string.Format("{0}/mock/{1}", httpHost, url);
        }
        if (!result.ToLower().Contains("http") && !result.ToLower().Contains("https"))
        {
            result = "http://" + result;
        }
        return result;
    }
    #endregion
}
