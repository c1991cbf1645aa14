/*
 * Keeps the signed-in member as a lazily created static User and drives the member API calls
 * around it: login or register, token refresh, user info, XPT points, addresses, unread mail, shop
 * nonce and partner binding. Login and refresh replies go through SetUserLoginInfo, which updates
 * the User, sets HttpHelper.access_token and writes the token details to CacheHelper. AutoLogin
 * reads that cache back and chains RefreshToken and GetUserInfo. Most calls that need a session
 * first go through TokenManager.CheckToken, then send their request through APIManager and report
 * to an optional completeAction. Logout deletes the cached data and drops the User, so the next
 * GetUser starts fresh.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;


public class UserManager
{
    /// <summary>
    /// Key of the serialized UserCache that SetUserLoginInfo writes and AutoLogin reads; Logout
    /// deletes it.
    /// </summary>
    private const string CACHE_USER_TOKEN_DETAIL = "UserTokenDetail";
    /// <summary>
    /// Within this class this key is only deleted, in Logout.
    /// </summary>
    private const string CACHE_USER_SEARCH_HABIT = "UserSearchHabit";

    public static int addressIndex = -1;
    /// <summary>
    /// Null until GetUser first runs, and null again after Logout. hasLogin reads it without
    /// creating a User.
    /// </summary>
    private static User _user;

    public static User GetUser()
    {
        // A new User gets playId "0" and no userId, so hasLogin stays false until a login reply
        // sets userId.
        if (_user == null)
        {
            _user = new User();
            _user.playId = "0";
        }
        return _user;
    }


    /// <summary>
    /// 是否已登入
    /// </summary>
    public static bool hasLogin {
        get
        {
            if (_user == null)
            {
                return false;
            }
            return !string.IsNullOrEmpty(_user.userId);
        }
    }

    /// <summary>
    /// loadingAction runs here and is also passed to RefreshToken and GetUserInfo, which can run it
    /// again. completeAction receives true only when both the refresh and the user info request
    /// succeed.
    /// </summary>
    public static void AutoLogin(Action loadingAction, Action<bool> completeAction)
    {
        if (loadingAction != null)
        {
            loadingAction();
        }
        string cache = CacheHelper.GetString(CACHE_USER_TOKEN_DETAIL);

        if (!string.IsNullOrEmpty(cache))
        {
            UserCache userCache = JsonHelper.GetData<UserCache>(cache);
            if (userCache != null)
            {
                // accRef is restored from any readable cache, even when the token is too old to
                // reuse.
                GetUser().accRef = userCache.accRef;
                // The cached refresh token is reused only when it is non-empty and the current
                // TimeStamp is below the cached timestamp plus 604800000, in TimeStamp's own
                // units. SetUserLoginInfo sets that timestamp at each login or refresh.
                if (!string.IsNullOrEmpty(userCache.refreshToken) && DateTimeHelper.TimeStamp() < userCache.timestamp + 604800000d)
                {
                    GetUser().userId = userCache.userId;
                    GetUser().refreshToken = userCache.refreshToken;
                    RefreshToken(loadingAction, (success, error) =>
                    {
                        if (success)
                        {
                            GetUserInfo(loadingAction,
                            (succ, err) =>
                            {
                                if (succ)
                                {
                                    if (completeAction != null)
                                    {
                                        completeAction(true);
                                    }
                                }
                                else
                                {
                                    if (completeAction != null)
                                    {
                                        completeAction(false);
                                    }
                                }
                            });
                        }
                        else
                        {
                            if (completeAction != null)
                            {
                                completeAction(false);
                            }
                        }
                    });
                }
                else
                {
                    if (completeAction != null)
                    {
                        completeAction(false);
                    }
                }
                // Returning here keeps the fallback call below from reporting a second result
                // after a readable cache was handled.
                return;
            }
        }
        if (completeAction != null)
        {
            completeAction(false);
        }
    }

    public static void Logout(Action completeAction)
    {
        // Also resets the partner id held by ProductManager and flags its grouping list for
        // refresh. completeAction is invoked without a null check, so callers must supply one.
        CacheHelper.Delete(CACHE_USER_TOKEN_DETAIL);
        CacheHelper.Delete(CACHE_USER_SEARCH_HABIT);
        ProductManager.needRefreshGroupingList = true;
        ProductManager.partnerId = string.Empty;
        _user = null;
        completeAction();
    }

    public static EMErrorCode RegisterOrLoginUser(string uuid, Action loadingAction, Action<bool, EMErrorCode> completeAction)
    {
        // CheckCanRegister validates the inputs first. On failure no request is sent,
        // completeAction receives false with that code, and the same code is also returned
        // synchronously.
        EMErrorCode errorCode = GetUser().CheckCanRegister(URLManager.appId, URLManager.appVersion, uuid);
        if (errorCode == EMErrorCode.SUCCESS)
        {
            if (loadingAction != null)
            {
                loadingAction();
            }
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("app-id", URLManager.appId);
            header.Add("app-version", URLManager.appVersion);

            RegisterOrLoginUserRequest request;
            // Both branches send either the partner id or an empty string, so a null partnerId
            // goes out as empty.
            if (!string.IsNullOrEmpty(ProductManager.partnerId))
            {
                request = new RegisterOrLoginUserRequest(uuid, GetUser().accRef, ProductManager.partnerId);
            }
            else
            {
                request = new RegisterOrLoginUserRequest(uuid, GetUser().accRef, string.Empty);
            }
            string url = RequestUrls.GetApiUrl(HostManager.memberHost, "registerOrLoginUser");
            APIManager.PostHttp<RegisterOrLoginUserResponse>(url, header, request.ToJson(),
            (response) =>
            {
                SetUserLoginInfo(response);
                // After a successful login the partner id is cleared, so the next login does not
                // send it again.
                if (!string.IsNullOrEmpty(ProductManager.partnerId))
                {
                    ProductManager.partnerId = string.Empty;
                }
                if (completeAction != null)
                {
                    completeAction(true, EMErrorCode.SUCCESS);
                }
            },
            (error) =>
            {
                if (completeAction != null)
                {
                    completeAction(false, error);
                }
            });
        }
        else
        {
            if (completeAction != null)
            {
                completeAction(false, errorCode);
            }
        }
        return errorCode;
    }

    public static void SetUserLoginInfo(object obj)
    {
        // The runtime type of obj decides which fields change. A login reply sets userId and all
        // token fields. A refresh reply sets the token fields but keeps userId. An AccRefResponse
        // sets only accRef.
        if (obj is RegisterOrLoginUserResponse)
        {
            RegisterOrLoginUserResponse response = (RegisterOrLoginUserResponse)obj;
            GetUser().userId = response.user_id;
            GetUser().accessToken = response.access_token;
            GetUser().tokenType = response.token_type;
            GetUser().expiresIn = response.expires_in;
            GetUser().refreshToken = response.refresh_token;
            GetUser().timestamp = DateTimeHelper.TimeStamp();
            // Later requests made through HttpHelper use this new access token.
            HttpHelper.access_token = response.access_token;
        }
        else if (obj is RefreshTokenResponse)
        {
            RefreshTokenResponse response = (RefreshTokenResponse)obj;
            GetUser().accessToken = response.access_token;
            GetUser().tokenType = response.token_type;
            GetUser().expiresIn = response.expires_in;
            GetUser().refreshToken = response.refresh_token;
            GetUser().timestamp = DateTimeHelper.TimeStamp();
            HttpHelper.access_token = response.access_token;
        }
        else if (obj is AccRefResponse)
        {
            AccRefResponse response = (AccRefResponse)obj;
            GetUser().accRef = response.xpt_acc_ref;
        }

        // The whole User snapshot is cached after every call, including when obj matches none of
        // the three types. The cache therefore matches the in-memory User as of this call.
        UserCache cache = new UserCache();
        cache.accRef = GetUser().accRef;
        cache.userId = GetUser().userId;
        cache.accessToken = GetUser().accessToken;
        cache.tokenType = GetUser().tokenType;
        cache.expiresIn = GetUser().expiresIn;
        cache.refreshToken = GetUser().refreshToken;
        cache.timestamp = GetUser().timestamp;
        cache.partnerId = GetUser().partnerId;
        CacheHelper.Save(CACHE_USER_TOKEN_DETAIL, JsonHelper.GetJson(cache));

        LogHelper.Info(string.Format("userId = {0}", GetUser().userId));
        LogHelper.Info(string.Format("accRef = {0}", GetUser().accRef));
    }

    public static EMErrorCode RefreshToken(Action loadingAction, Action<bool, string> completeAction)
    {
        // CheckCanRefreshToken validates the app id, the version and the stored refresh token
        // before any request. Its code is returned, and on failure it also reaches completeAction
        // as a localized string.
        EMErrorCode errorCode = GetUser().CheckCanRefreshToken(URLManager.appId, URLManager.appVersion, GetUser().refreshToken);
        if (errorCode == EMErrorCode.SUCCESS)
        {
            if (loadingAction != null)
            {
                loadingAction();
            }

            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("app-id", URLManager.appId);
            header.Add("app-version", URLManager.appVersion);

            RefreshTokenRequest request = new RefreshTokenRequest(GetUser().refreshToken);
            string url = RequestUrls.GetApiUrl(HostManager.memberHost, "refreshToken");
            APIManager.PostHttp<RefreshTokenResponse>(url, header, request.ToJson(),
            (response) =>
            {
                SetUserLoginInfo(response);
                if (completeAction != null)
                {
                    completeAction(true, string.Empty);
                }
            },
            (error) =>
            {
                // A failed refresh logs the user out first, clearing the cache and the User, and
                // only then reports the localized error. A failed AutoLogin refresh therefore
                // leaves no session behind.
                Logout(() =>
                {
                });
                if (completeAction != null)
                {
                    completeAction(false, Localizable.GetErrorString(error));
                }
            });
        }
        else
        {
            if (completeAction != null)
            {
                completeAction(false, Localizable.GetErrorString(errorCode));
            }
        }
        return errorCode;
    }

    public static void GetUserInfo(Action loadingAction, Action<bool, string> completeAction)
    {
        // Without a userId the request is not attempted, and completeAction reports
        // USER_NOT_LOGIN.
        if (string.IsNullOrEmpty(GetUser().userId))
        {
            if (completeAction != null)
            {
                completeAction(false, Localizable.GetErrorString(EMErrorCode.USER_NOT_LOGIN));
            }
            return;
        }

        // loadingAction is handed to CheckToken and also called again inside its callback before
        // the request goes out.
        TokenManager.CheckToken(loadingAction,
        (success, err) =>
        {
            if (loadingAction != null)
            {
                loadingAction();
            }
            if (success)
            {
                string url = RequestUrls.GetApiUrl(HostManager.memberHost, "getUserInfo");
                APIManager.GetHttp<GetUserInfoResponse>(url, null,
                (response) =>
                {
                    GetUser().mCoin = response.m_coin;
                    // Addresses are rebuilt from scratch on each successful reply.
                    GetUser().addresses.Clear();
                    GetUser().partnerId = response.binded_partner_id;
                    GetUser().isXptBinded = response.is_xpt_binded;
                    GetUser().isPaidUser = response.is_paid_user;
                    GetUser().latestSlotId = response.latest_slot_id;
                    // Copying stops at the first entry with an empty address, so entries after a
                    // gap are dropped: addresses A, empty, C give a list holding only A. Because
                    // the list was cleared and copying stops at that gap, addresses[i] is always
                    // the entry just added.
                    for (int i = 0; i < response.addresses.Count; i++)
                    {
                        if (string.IsNullOrEmpty(response.addresses[i].address))
                        {
                            break;
                        }
                        GetUser().addresses.Add(new Address());
                        GetUser().addresses[i].addressId = response.addresses[i].slot_id;
                        GetUser().addresses[i].address = response.addresses[i].address;
                        GetUser().addresses[i].addresseeName = response.addresses[i].full_name;
                        GetUser().addresses[i].phone = response.addresses[i].phone;
                        GetUser().addresses[i].email = response.addresses[i].email;
                        GetUser().addresses[i].isDefault = response.addresses[i].is_default;
                    }

                    if (completeAction != null)
                    {
                        completeAction(true, string.Empty);
                    }
                },
                (error) =>
                {
                    if (completeAction != null)
                    {
                        completeAction(false, Localizable.GetErrorString(error));
                    }
                });
                // Set as soon as the request is issued, before its reply arrives, and only when
                // the token check succeeded.
                ProductManager.loadCache = false;
            }
            else
            {
                if (completeAction != null)
                {
                    completeAction(false, err);
                }
            }
        }, null, string.Empty);
    }

    public static void GetUserXpt(Action loadingAction, Action<bool, string> completeAction)
    {
        TokenManager.CheckToken(loadingAction,
        (success, err) =>
        {
            if (loadingAction != null)
            {
                loadingAction();
            }
            if (success)
            {
                string url = RequestUrls.GetApiUrl(HostManager.memberHost, "wrapperGetXPT");
                APIManager.GetHttp<GetXPTResponse>(url, null,
                (response) =>
                {
                    GetUser().xPoint = response.xpoint;

                    if (completeAction != null)
                    {
                        completeAction(true, string.Empty);
                    }
                },
                (error) =>
                {
                    if (completeAction != null)
                    {
                        completeAction(false, Localizable.GetErrorString(error));
                    }
                });
            }
            else
            {
                if (completeAction != null)
                {
                    completeAction(false, err);
                }
            }
        }, null, string.Empty);
    }

    /// <summary>
    /// Searches by addressId, not by list position, and returns null when no address has that id.
    /// </summary>
    public static Address GetAddress(int id)
    {
        Address found = null;
        foreach (Address address in GetUser().addresses)
        {
            if (address.addressId == id)
            {
                found = address;
                break;
            }
        }
        return found;
    }

    public static void SetDefaultAddress(int slot_id, Action loadingAction, Action<bool, string> completeAction)
    {
        TokenManager.CheckToken(loadingAction,
        (success, err) =>
        {
            if (loadingAction != null)
            {
                loadingAction();
            }
            if (success)
            {
                SetDefaultAddressRequest request = new SetDefaultAddressRequest(slot_id);
                string url = RequestUrls.GetApiUrl(HostManager.memberHost, "setDefaultAddress");
                APIManager.PostHttp<BaseResponse>(url, null, request.ToJson(),
                (response) =>
                {
                    // After success, each address with slot_id is marked default and every other
                    // is cleared. If no address has that id, none stays default.
                    foreach (Address address in GetUser().addresses)
                    {
                        if (address.addressId == slot_id)
                        {
                            address.isDefault = true;
                        }
                        else
                        {
                            address.isDefault = false;
                        }
                    }
                    if (completeAction != null)
                    {
                        completeAction(true, string.Empty);
                    }
                },
                (error) =>
                {
                    if (completeAction != null)
                    {
                        completeAction(false, Localizable.GetErrorString(error));
                    }
                });
            }
            else
            {
                if (completeAction != null)
                {
                    completeAction(false, err);
                }
            }

        }, null, string.Empty);
    }

    public static EMErrorCode UpdateAddress(Address address, Action loadingAction, Action<bool, object> completeAction)
    {
        // The address is validated before the token check, but CheckToken still runs when
        // validation fails. The request is sent only if both pass, and the validation code is
        // returned at once.
        EMErrorCode errorCode = GetUser().CheckCanModifyAddress(address);

        TokenManager.CheckToken(loadingAction,
        (success, err) =>
        {
            if (success)
            {
                if (errorCode == EMErrorCode.SUCCESS)
                {
                    if (loadingAction != null)
                    {
                        loadingAction();
                    }
                    UpdateAddressRequest request = new UpdateAddressRequest(address);
                    string url = RequestUrls.GetApiUrl(HostManager.memberHost, "updateUserAddressBySlot");
                    APIManager.PostHttp<BaseResponse>(url, null, request.ToJson(),
                    (response) =>
                    {
                        // The local list is updated by position, with addressId used as the list
                        // index. With three entries, addressId 1 replaces the second one. When the
                        // index is past the end nothing is removed, and Insert then needs
                        // addressId to be no greater than Count.
                        if (GetUser().addresses != null && GetUser().addresses.Count > address.addressId)
                        {
                            GetUser().addresses.RemoveAt(address.addressId);
                        }
                        GetUser().addresses.Insert(address.addressId, address);
                        if (completeAction != null)
                        {
                            // completeAction's object is the BaseResponse on success. On failure
                            // it is the request error, the validation EMErrorCode or CheckToken's
                            // error string.
                            completeAction(true, response);
                        }
                    },
                    (error) =>
                    {
                        if (completeAction != null)
                        {
                            completeAction(false, error);
                        }
                    });
                }
                else if (completeAction != null)
                {
                    completeAction(false, errorCode);
                }
            }
            else
            {
                if (completeAction != null)
                {
                    completeAction(false, err);
                }
            }
        }, null, string.Empty);
        return errorCode;
    }

    public static void GetUnreadMailCount(Action loadingAction, Action<bool, string> completeAction)
    {
        if (string.IsNullOrEmpty(GetUser().userId))
        {
            if (completeAction != null)
            {
                completeAction(false, Localizable.GetErrorString(EMErrorCode.USER_NOT_LOGIN));
            }
            return;
        }

        TokenManager.CheckToken(loadingAction,
        (success, err) =>
        {
            if (loadingAction != null)
            {
                loadingAction();
            }
            if (success)
            {
                string url = RequestUrls.GetApiUrl(HostManager.memberHost, "getUnreadMailCount");
                APIManager.GetHttp<GetUnreadMailCountResponse>(url, null,
                (response) =>
                {
                    // Only the unread count is taken from this reply.
                    GetUser().unreadMailCount = response.num_unread;

                    if (completeAction != null)
                    {
                        completeAction(true, string.Empty);
                    }
                },
                (error) =>
                {
                    if (completeAction != null)
                    {
                        completeAction(false, Localizable.GetErrorString(error));
                    }
                });
            }
            else
            {
                if (completeAction != null)
                {
                    completeAction(false, err);
                }
            }
        }, null, string.Empty);
    }

    public static void CreateShopNonce(Action loadingAction, Action<bool, string> completeAction)
    {
        TokenManager.CheckToken(loadingAction,
        (success, err) =>
        {
            if (loadingAction != null)
            {
                loadingAction();
            }
            if (success)
            {
                string url = RequestUrls.GetApiUrl(HostManager.memberHost, "shopCreateNonce");
                // The request is posted with no body. The returned nonce reaches completeAction as
                // its string, the same kind of value URLManager.GetStoreUrl puts in its nonce
                // parameter.
                APIManager.PostHttp<ShopCreateNonceResponse>(url, null, null,
                (response) =>
                {
                    if (completeAction != null)
                    {
                        completeAction(true, response.nonce);
                    }
                },
                (error) =>
                {
                    if (completeAction != null)
                    {
                        completeAction(false, Localizable.GetErrorString(error));
                    }
                });
            }
            else
            {
                if (completeAction != null)
                {
                    completeAction(false, err);
                }
            }

        }, null, string.Empty);
    }

    /// <summary>
    /// 綁定或領取合作方獎勵
    /// </summary>
    public static void BindPartner(Action loadingAction, Action<bool, string> completeAction)
    {
        TokenManager.CheckToken(loadingAction,
        (success, err) =>
        {
            if (loadingAction != null)
            {
                loadingAction();
            }
            if (success)
            {
                // ProductManager.partnerId is read when the token check succeeds, not when
                // BindPartner was called.
                BindPartnerRequest request = new BindPartnerRequest(ProductManager.partnerId);
                string url = RequestUrls.GetApiUrl(HostManager.memberHost, "bindPartner");
                APIManager.PostHttp<BaseResponse>(url, null, request.ToJson(),
                (response) =>
                {
                    if (completeAction != null)
                    {
                        // Success reports a null string, where the other calls here pass
                        // string.Empty.
                        completeAction(true, null);
                    }
                },
                (error) =>
                {
                    if (completeAction != null)
                    {
                        completeAction(false, Localizable.GetErrorString(error));
                    }
                });
            }
            else
            {
                if (completeAction != null)
                {
                    completeAction(false, err);
                }
            }
        }, null, string.Empty);
    }

    /// <summary>
    /// Runs without a token check, so it also works before login. loadingAction runs once before
    /// the request.
    /// </summary>
    public static void GetPartnerUrl(Action loadingAction, Action<bool, string> completeAction)
    {
        if (loadingAction != null)
        {
            loadingAction();
        }
        string url = RequestUrls.GetWebUrl(HostManager.memberHost, "web/link/getua");
        // For example, build type ANDROID with phone version 11_0 gives userOsVer=ANDROID_11_0.
        url += string.Format("?userOsVer={0}_{1}", GetBuildType(), GetPhoneVersion());
        APIManager.GetHttp<GetBindPartnerUrlResponse>(url, null,
        (response) =>
        {
            // An empty partner_link still reports success. Only a non-empty link updates
            // ProductManager.partnerId.
            if (!StringHelper.IsNullOrEmpty(response.partner_link))
            {
                SavePartnerId(response.partner_link);
            }
            if (completeAction != null)
            {
                completeAction(true, string.Empty);
            }
        },
        (error) =>
        {
            if (completeAction != null)
            {
                completeAction(false, Localizable.GetErrorString(error));
            }
        });
    }

    private static void SavePartnerId(string partnerUrl)
    {
        // Keeps the part of the link after partnerId=. If the user is not logged in, the product
        // grouping list is flagged for refresh.
        ProductManager.partnerId = StringHelper.SubToEndString(partnerUrl, "partnerId=", false, false);
        if (UserManager.hasLogin == false)
        {
            ProductManager.needRefreshGroupingList = true;
        }
    }

    private static string GetPhoneVersion()
    {
        // Takes the third space-separated token of SystemInfo.operatingSystem and joins its first
        // two dot-separated parts with an underscore. A token 9.1.2 gives 9_1, and a token 11
        // gives 11_0.
        string os = UnityEngine.SystemInfo.operatingSystem;
        string[] osParts = os.Split(' ');
        string version = osParts[2];
        string[] versionSplitStr = version.Split('.');
        os = versionSplitStr[0] + "_" + (versionSplitStr.Length > 1 ? versionSplitStr[1] : "0");

        return os;
    }
    private static string GetBuildType()
    {
        // The build type is the fixed value ANDROID.
        return "ANDROID";
    }
}
