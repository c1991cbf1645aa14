/*
 * Holds the logged-in user's session tokens, balance, play state and addresses. UserCache carries
 * the same token fields in serializable form. User's Check methods test request inputs in a fixed
 * order and return the EMErrorCode for the first empty field, or SUCCESS.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[System.Serializable]
public class UserCache
{
    public string accRef;
    public string userId;
    public string accessToken;
    public string tokenType;
    public double expiresIn;
    public string refreshToken;
    public double timestamp;
    public string partnerId;
    public UserCache()
    {

    }
}
public class User
{ 
    public string userId;

    public string accessToken;

    public string tokenType;

    public double expiresIn;

    public string refreshToken;

    public double timestamp;

    public string partnerId;

    //圖形代號
    public string playId ;

    //憑證（呼吸幣、金幣）
    public long mCoin = 0;

    //用戶狀態
    public EMPlayState playState = EMPlayState.EMPLAY_NULL;


    public string accRef;
    
    //XPoint
    public int xPoint;

    //XPoint Status
    public bool isXptBinded;
    public bool isPaidUser;//是否为付费用户

    public int latestSlotId;

    public int unreadMailCount;//未读邮件条数

    /// <summary>
    /// Starts empty rather than null, so callers can add addresses without a null check.
    /// </summary>
    public List<Address> addresses = new List<Address>();
    public User()
    {

    }

    /// <summary>
    /// True only for EMPLAY_PLAYING. Room.CheckCanLeaveRoom uses it to block leaving the room
    /// mid-game.
    /// </summary>
    public bool playing { get { return playState == EMPlayState.EMPLAY_PLAYING ? true : false; } }

    /// <summary>
    /// Null and empty strings count alike. If appId and uuid are both empty, only APP_ID_EMPTY is
    /// reported.
    /// </summary>
    public EMErrorCode CheckCanRegister(string appId, string appVersion, string uuid)
    {
        if (string.IsNullOrEmpty(appId))
        {
            return EMErrorCode.APP_ID_EMPTY;
        }
        if (string.IsNullOrEmpty(appVersion))
        {
            return EMErrorCode.APP_VERSION_EMPTY;
        }
        if (string.IsNullOrEmpty(uuid))
        {
            return EMErrorCode.APP_UUID_EMPTY;
        }
        return EMErrorCode.SUCCESS;
    }

    /// <summary>
    /// The same checks, in the same order, as CheckCanRegister.
    /// </summary>
    public EMErrorCode CheckCanLoginUser(string appId, string appVersion, string uuid)
    {
        if (string.IsNullOrEmpty(appId))
        {
            return EMErrorCode.APP_ID_EMPTY;
        }
        if (string.IsNullOrEmpty(appVersion))
        {
            return EMErrorCode.APP_VERSION_EMPTY;
        }
        if (string.IsNullOrEmpty(uuid))
        {
            return EMErrorCode.APP_UUID_EMPTY;
        }
        return EMErrorCode.SUCCESS;
    }

    /// <summary>
    /// The same checks as registration, except that the third argument is the refresh token rather
    /// than uuid.
    /// </summary>
    public EMErrorCode CheckCanRefreshToken(string appId, string appVersion, string refreshToken)
    {
        if (string.IsNullOrEmpty(appId))
        {
            return EMErrorCode.APP_ID_EMPTY;
        }
        if (string.IsNullOrEmpty(appVersion))
        {
            return EMErrorCode.APP_VERSION_EMPTY;
        }
        if (string.IsNullOrEmpty(refreshToken))
        {
            return EMErrorCode.APP_REFRESH_TOKEN_EMPTY;
        }
        return EMErrorCode.SUCCESS;
    }

    /// <summary>
    /// The address itself must be non-null. Its four text fields are checked in the order name,
    /// phone, email, address.
    /// </summary>
    public EMErrorCode CheckCanModifyAddress(Address address)
    {
        if (string.IsNullOrEmpty(address.addresseeName))
        {
            return EMErrorCode.ADDRESS_NAME_IS_EMPTY;
        }
        if (string.IsNullOrEmpty(address.phone))
        {
            return EMErrorCode.ADDRESS_PHONE_IS_EMPTY;
        }
        if (string.IsNullOrEmpty(address.email))
        {
            return EMErrorCode.ADDRESS_EMAIL_IS_EMPTY;
        }
        if (string.IsNullOrEmpty(address.address))
        {
            return EMErrorCode.ADDRESS_IS_EMPTY;
        }
        return EMErrorCode.SUCCESS;
    }
}
