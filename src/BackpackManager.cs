/*
 * Holds the user's backpack as shared static state, fills it from paged product-service requests,
 * and lets the user ship selected items to an address or exchange them. Each network method first
 * runs TokenManager.CheckToken and only then fires the optional loading callback. Results come
 * back through a completion callback that carries a success flag and either a message or an
 * EMErrorCode. RefreshDatas and LoadMoreDatas both drive GetBackpackList through the shared
 * pageIndex and pageSize. Each list load that reaches the end re-registers deadline notifications
 * for every held item. AddOrder picks its endpoint from the static backPackType rather than from
 * an argument, so that field must be set before ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Selects which backpack endpoint GetBackpackList queries. NORMAL and POSTAL have their own paths,
/// and every other value, CASH included, falls to the cash coupon path.
/// </summary>
public enum EMBackPackType
{
    EMBACKPACK_NORMAL,//全部背包
    EMBACKPACK_POSTAL,//快递背包
    EMBACKPACK_CASH,//现金卷背包
}

public class BackpackManager
{
    private static string testDataBackpackList = "{\"errCode\": 0,\"errMessage\": null,\"data\": {\"total\": 10,\"list\": [{\"productId\": 4749118109107656707,\"productNo\": null,\"productName\": \"恶搞礼物5\",\"createTime\": null,\"deadline\": 1547114613000,\"sourceType\": null,\"send\": 0,\"productPicture\": \"/upload/temp/474911809107656707\",\"productDetailPicture\": null,\"productRecyclePrice\": 12,\"state\":\"INIT\"},{\"productId\": 4749118091076556707,\"productNo\": null,\"productName\": \"恶搞礼物6\",\"createTime\": null,\"deadline\": 1547114613000,\"sourceType\": null,\"send\": 0,\"productPicture\": \"/upload/temp/474911809107656707\",\"productDetailPicture\": null,\"productRecyclePrice\": 12,\"state\":\"CHECKFAIL\"},{\"productId\": 4749118091076956707,\"productNo\": null,\"productName\": \"恶搞礼物7\",\"createTime\": null,\"deadline\": 1547114613000,\"sourceType\": null,\"send\": 0,\"productPicture\": \"/upload/temp/474911809107656707\",\"productDetailPicture\": null,\"productRecyclePrice\": 12,\"state\":\"DEVICECHECKPASS\"},{\"productId\": 4749118091076546707,\"productNo\": null,\"productName\": \"恶搞礼物8\",\"createTime\": null,\"deadline\": 1547114613000,\"sourceType\": null,\"send\": 0,\"productPicture\": \"/upload/temp/474911809107656707\",\"productDetailPicture\": null,\"productRecyclePrice\": 12,\"state\":\"USERCHECKPASS\"},{\"productId\": 4749118091070656707,\"productNo\": null,\"productName\": \"恶搞礼物9\",\"createTime\": null,\"deadline\": 1547114613000,\"sourceType\": null,\"send\": 0,\"productPicture\": \"/upload/temp/474911809107656707\",\"productDetailPicture\": null,\"productRecyclePrice\": 12,\"state\":\"INIT\"},{\"productId\": 4749118391070656707,\"productNo\": null,\"productName\": \"恶搞礼物10\",\"createTime\": null,\"deadline\": 1547114613000,\"sourceType\": null,\"send\": 0,\"productPicture\": \"/upload/temp/474911809107656707\",\"productDetailPicture\": null,\"productRecyclePrice\": 12,\"state\":\"DEVICECHECKPASS\"}]}}";

    /// <summary>
    /// Becomes true when a page returns at least pageSize items. A full final page therefore leaves
    /// it true, and the next load-more then returns an empty list.
    /// </summary>
    public static bool hasMoreData = false;
    /// <summary>
    /// One-based page number shared by every backpack type. RefreshDatas resets it to 1, and
    /// LoadMoreDatas advances it and rolls it back on failure.
    /// </summary>
    public static int pageIndex = 1;
    public static int pageSize = 10;
    /// <summary>
    /// Only AddOrder reads this. POSTAL sends the order to the member host, and any other value
    /// goes to the cash coupon order path.
    /// </summary>
    public static EMBackPackType backPackType = EMBackPackType.EMBACKPACK_POSTAL;
    /// <summary>
    /// Copied from the last response that carried data, so it is the server's count, not the local
    /// list's length.
    /// </summary>
    public static int total;

    /// <summary>
    /// Created lazily by GetBackpacks. Loads clear and append to this one instance, so callers
    /// holding the list see each update.
    /// </summary>
    private static List<BackpackProduct> _backpackProduct;
    private static BackpackProductDetail _backpackProductDetail;
    /// <summary>
    /// Never returns null; the first call creates an empty list.
    /// </summary>
    public static List<BackpackProduct> GetBackpacks()
    {
        if (_backpackProduct == null)
        {
            _backpackProduct = new List<BackpackProduct>();
        }
        return _backpackProduct;
    }

    /// <summary>
    /// Lazily created detail object that GetBackpackDetail overwrites field by field. Assigning
    /// null makes the next read create a fresh empty one.
    /// </summary>
    public static BackpackProductDetail backpackProductDetail {
        get
        {
            if (_backpackProductDetail == null)
            {
                _backpackProductDetail = new BackpackProductDetail();
            }
            return _backpackProductDetail;
        }
        set
        {
            _backpackProductDetail = value;
        }
    }

    /// <summary>
    /// Walks the whole list on every read and counts items with isCheck set. For example, 3 checked
    /// items out of 10 return 3, and an empty list returns 0.
    /// </summary>
    public static int isCheckCount {
        get
        {
            int count = 0;
            foreach (BackpackProduct backpack in GetBackpacks())
            {
                if (backpack.isCheck)
                {
                    count++;
                }
            }
            return count;
        }
    }

    #region network

    /// <summary>
    /// Builds a productId-to-deadline map from the current list, so a duplicated id keeps the last
    /// deadline seen. The whole map is then handed to the notification controller.
    /// </summary>
    private static void AddProductDeadlineNotification() {
        Dictionary<long, long> deadlines = new Dictionary<long, long>();
        foreach (BackpackProduct product in GetBackpacks())
        {
            deadlines[product.productId] = product.deadline;
        }
        LocalNotificationController.Instance.AddProductDeadline(deadlines);
    }

    /// <summary>
    /// Restarts at page 1. The old items stay in the list until the response arrives and clears
    /// them.
    /// </summary>
    public static void RefreshDatas(EMBackPackType type, Action loadingAction, Action<bool, string> completeAction)
    {
        pageIndex = 1;
        GetBackpackList(type, loadingAction, completeAction, false);
    }

    /// <summary>
    /// Advances the page before the request and undoes the step if the request fails, so a retry
    /// asks for the same page. For example, pageIndex 2 becomes 3 and falls back to 2 on error.
    /// </summary>
    public static void LoadMoreDatas(EMBackPackType type, Action loadingAction, Action<bool, string> completeAction)
    {
        pageIndex++;
        GetBackpackList(type, loadingAction, (success, error) =>
        {
            if (!success)
            {
                pageIndex--;
            }
            if (completeAction != null)
            {
                completeAction(success, error);
            }
        }, true);
    }

    /// <summary>
    /// 获取背包列表
    /// </summary>
    /// <param name="isLoadMore"></param>
    /// <param name="type">
    /// EMBACKPACK_NORMAL //全部背包
    /// EMBACKPACK_POSTAL //快递背包
    /// EMBACKPACK_CASH //现金卷背包
    /// </param>
    /// <param name="completeAction"></param>
    private static void GetBackpackList(EMBackPackType type, Action loadingAction, Action<bool, string> completeAction, bool isLoadMore)
    {
        // loadingAction is passed to CheckToken and is also run below once the check succeeds.
        TokenManager.CheckToken(loadingAction, (success, err) => {
            if (success)
            {
                if (loadingAction != null)
                {
                    loadingAction();
                }

                // Any type other than NORMAL or POSTAL uses the cash coupon path.
                string url = string.Empty;
                if(type == EMBackPackType.EMBACKPACK_NORMAL)
                {
                    url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/bag/all");//全部背包
                }
                else if(type == EMBackPackType.EMBACKPACK_POSTAL)
                {
                    url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/bag/page");//快递背包
                }
                else
                {
                    url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/bag/cashCoupon");//现金卷背包
                }
                
                // Appends paging from the shared static values; for example, page 2 with size 10
                // gives ?pageIndex=2&pageSize=10.
                url += string.Format("?pageIndex={0}&pageSize={1}", pageIndex, pageSize);
                LogHelper.Info(string.Format("GetBackpackList url={0}", url));
                APIManager.GetHttp<GetBackpackResponse>(url, null,
                (response) =>
                {
                    // On refresh the list is cleared when the response is null or successful, but
                    // kept when the server returns an error code. Load-more never clears, so new
                    // items are appended after the existing ones.
                    if (!isLoadMore && (response == null || response.errCode == 0))
                    {
                        GetBackpacks().Clear();
                    }
                    if (response != null)
                    {
                        // A server error reports its localized message and returns before
                        // notifications are refreshed.
                        if (response.errCode != 0)
                        {
                            if (completeAction != null)
                            {
                                completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                            }
                            return;
                        }
                        else if (response.data != null)
                        {
                            total = response.data.total;
                            if (response.data.list != null)
                            {
                                // A short page means there are no further pages; for example, 6
                                // items with pageSize 10 sets hasMoreData to false.
                                hasMoreData = response.data.list.Count >= pageSize ? true : false;
                                if (response.data.list.Count > 0)
                                {
                                    foreach (var item in response.data.list)
                                    {
                                        // Copies only the list-view fields from the response item
                                        // into a new BackpackProduct.
                                        var backpack = new BackpackProduct();
                                        backpack.name = item.productName;
                                        backpack.picture = item.productPicture;
                                        backpack.recyclePrice = item.productRecyclePrice;
                                        backpack.productId = item.productId;
                                        backpack.createTime = item.createTime;
                                        backpack.deadline = item.deadline;
                                        backpack.status = item.state;
                                        GetBackpacks().Add(backpack);
                                    }
                                }
                            }
                        }
                    }
                    // A null response also reaches here, so after a refresh it reports success
                    // with an emptied list.
                    AddProductDeadlineNotification();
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
                }, null);
            }
            else
            {
                // A token failure passes CheckToken's message through unchanged.
                if (completeAction != null)
                {
                    completeAction(false, err);
                }
            }
        }, null, string.Empty);
    }

    /// <summary>
    /// 获取背包对应商品详情
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="loadingAction"></param>
    /// <param name="completeAction"></param>
    public static void GetBackpackDetail(long productId, Action loadingAction, Action<bool, string> completeAction)
    {
        // Uses the same token-then-request sequence as the list load, but the product id goes into
        // the path rather than the query; productId 42 appends /42.
        TokenManager.CheckToken(loadingAction, (success, err) => {
            if (success)
            {
                if (loadingAction != null)
                {
                    loadingAction();
                }

                string url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/bag/item");
                url += String.Format("/{0}",productId);

                LogHelper.Info(string.Format("GetBackpackDetail url={0}", url));
                APIManager.GetHttp<GetBackpackDetailResponse>(url, null,
                (response) =>
                {
                    if (response != null)
                    {
                        if (response.errCode != 0)
                        {
                            if (completeAction != null)
                            {
                                completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                            }
                            return;
                        }
                        // Writes into the shared backpackProductDetail. Fields not assigned here
                        // keep whatever an earlier detail load left.
                        if (response.data != null)
                        {
                            backpackProductDetail.name = response.data.productName;
                            backpackProductDetail.number = response.data.productNo;
                            backpackProductDetail.pictureDetail = response.data.productDetailPicture;
                            backpackProductDetail.createTime = response.data.createTime;
                            backpackProductDetail.deadLine = response.data.deadline;
                            backpackProductDetail.source = response.data.sourceType;
                        }
                    }
                    // A null response still reports success and leaves the detail unchanged.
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
                }, null);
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
    /// 检查是否可以下单
    /// </summary>
    public static EMErrorCode CheckCanAddOrder(List<long> productIds, int addressId)
    {
        // Checks run in order, so an empty selection is reported before a bad address. addressId 0
        // passes; only negative ids are rejected.
        if (productIds == null || productIds.Count <= 0)
        {
            return EMErrorCode.BACKPACK_PRODUCT_NOT_SELECTED;
        }
        if (addressId < 0)
        {
            return EMErrorCode.BACKPACK_ADDRESS_NOT_SELECTED;
        }
        return EMErrorCode.SUCCESS;
    }

    /// <summary>
    /// 背包商品下单
    /// </summary>
    public static void AddOrder(List<long> productIds, int addressId, Action loadingAction, Action<bool, EMErrorCode> completeAction)
    {
        TokenManager.CheckToken(loadingAction, (success, err) => {
            if (success)
            {
                if (loadingAction != null)
                {
                    loadingAction();
                }

                // Validation runs after the token check and the loading callback, so the loading
                // callback has already fired when a validation error is returned.
                EMErrorCode errorCode = CheckCanAddOrder(productIds, addressId);
                if (errorCode != EMErrorCode.SUCCESS)
                {
                    if (completeAction != null)
                    {
                        completeAction(false, errorCode);
                    }
                    return;
                }

                // Looks up the stored address by id and copies its recipient name, phone, email
                // and address text into the request body.
                Address address = UserManager.GetAddress(addressId);
                BackpackCreateOrderRequest request = new BackpackCreateOrderRequest(productIds, address.addresseeName, address.phone, address.email, address.address);
                Debug.Log(backPackType);
                string url = string.Empty;
                // The endpoint follows the static backPackType, not the type of the products
                // passed in.
                if (backPackType == EMBackPackType.EMBACKPACK_POSTAL)
                {
                    url = RequestUrls.GetApiUrl(HostManager.memberHost, "wrapperShipProduct");
                }
                else
                {
                    url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/bag/cashCoupon/order");
                }
                APIManager.PostHttp<ExchangeResponse>(url, null, request.ToJson(),
                (response) =>
                {
                    if (completeAction != null)
                    {
                        // Deadline notifications for the ordered ids are removed only on success,
                        // and only when a completeAction was supplied, because the removal sits
                        // inside that null check.
                        if (response.errCode == 0)
                        {
                            completeAction(true, EMErrorCode.SUCCESS);
                            LocalNotificationController.Instance.RemoveProductDeadline(productIds);
                        }
                        else
                        {
                            completeAction(false, Localizable.DefineErrorCode(response.errCode));
                        }
                    }
                },
                (error) =>
                {
                    if (completeAction != null)
                    {
                        // Transport failures become REQUEST_ERROR, and the error detail is not
                        // passed on.
                        completeAction(false, EMErrorCode.REQUEST_ERROR);
                    }
                }, null);
            }
            else
            {
                if (completeAction != null)
                {
                    // Token failures become REQUEST_TOKEN_ERROR, and CheckToken's message is
                    // dropped.
                    completeAction(false, EMErrorCode.REQUEST_TOKEN_ERROR);
                }
            }
        }, null, string.Empty);
    }

    /// <summary>
    /// 检查是否可以兑换
    /// </summary>
    public static EMErrorCode CheckCanExchange(List<long> productIds)
    {
        // Rejects only a null or empty id list; duplicate ids pass.
        if (productIds == null || productIds.Count <= 0)
        {
            return EMErrorCode.BACKPACK_PRODUCT_NOT_SELECTED;
        }
        return EMErrorCode.SUCCESS;
    }

    /// <summary>
    /// 背包商品兑换Xpt
    /// </summary>
    public static void ExchangeXpt(List<long> productIds, Action loadingAction, Action<bool, EMErrorCode> completeAction)
    {
        TokenManager.CheckToken(loadingAction, (success, err) => {
            if (success)
            {
                if (loadingAction != null)
                {
                    loadingAction();
                }

                EMErrorCode errorCode = CheckCanExchange(productIds);
                if (errorCode != EMErrorCode.SUCCESS)
                {
                    if (completeAction != null)
                    {
                        completeAction(false, errorCode);
                    }
                    return;
                }

                BackpackExchangeXptRequest request = new BackpackExchangeXptRequest(productIds);
                string url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/bag/xpt");
                APIManager.PostHttp<ExchangeResponse>(url, null, request.ToJson(),
                (response) =>
                {
                    if (response.errCode == 0)
                    {
                        if (completeAction != null)
                        {
                            completeAction(true, EMErrorCode.SUCCESS);
                        }
                        // Unlike AddOrder, notification removal here happens whether or not a
                        // completeAction was supplied.
                        LocalNotificationController.Instance.RemoveProductDeadline(productIds);
                    }
                    else
                    {
                        // This one error code is also broadcast through SimpleBroadcastEvent
                        // before the callback, so listeners outside this call receive it too.
                        if (response.errCode == (int)EMErrorCode.SERVER_ERROR_80051)
                        {
                            SimpleBroadcastEvent.ReceiveErrorMessage((EMErrorCode)response.errCode);
                        }
                        if (completeAction != null)
                        {
                            completeAction(false, Localizable.DefineErrorCode(response.errCode));
                        }
                    }
                },
                (error) =>
                {
                    if (completeAction != null)
                    {
                        completeAction(false, EMErrorCode.REQUEST_ERROR);
                    }
                }, null);
            }
            else
            {
                if (completeAction != null)
                {
                    completeAction(false, EMErrorCode.REQUEST_TOKEN_ERROR);
                }
            }
        }, null, string.Empty);
    }

    #endregion
}
