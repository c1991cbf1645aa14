/*
 * Loads the player's shipping orders page by page and a single order's details from the product
 * host. Both requests first pass TokenManager.CheckToken, then run the caller's loadingAction, and
 * then GET the endpoint. The response is copied into static models shared by the whole app.
 * RefreshDatas restarts at page 1 and replaces the list, while LoadMoreDatas fetches the next page
 * and appends to it. The completeAction callback receives success and a localized error string in
 * every outcome shown, except when the token check takes a popup path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShippingOrderManager
{

    /// <summary>
    /// Set only when a page's list is present: true when it came back full, so pageSize 10 with 10
    /// items means more may follow and 7 means none.
    /// </summary>
    public static bool hasMoreData = false;
    /// <summary>
    /// Page numbers start at 1 and are sent as-is in the query string.
    /// </summary>
    public static int pageIndex = 1;
    public static int pageSize = 10;

    private static List<ShippingOrder> _shippingOrder;
    private static ShippingOrderDetails _shippingOrderDetails;

    /// <summary>
    /// 获取发货订单列表
    /// </summary>
    /// <returns></returns>
    public static List<ShippingOrder> GetShippingOrder()
    {
        if (null == _shippingOrder)
        {
            _shippingOrder = new List<ShippingOrder>();
        }

        return _shippingOrder;
    }

    /// <summary>
    /// 获取发货详情
    /// </summary>
    /// <returns></returns>
    public static ShippingOrderDetails shippingOrderDetails
    {
        get
        {
            if (_shippingOrderDetails == null)
            {
                // The getter creates an empty object on first read; assigning null makes the next
                // read create a new one.
                _shippingOrderDetails = new ShippingOrderDetails();
            }
            return _shippingOrderDetails;
        }
        set
        {
            _shippingOrderDetails = value;
        }
    }

    /// <summary>
    ///  刷新数据
    /// </summary>
    public static void RefreshDatas(Action loadingAction, Action<bool, string> completeAction)
    {
        // Non-append mode clears the list only after a successful or null response, so a server
        // error keeps the old rows.
        pageIndex = 1;
        GetShippingOrderList(loadingAction, completeAction, false);
    }

    /// <summary>
    /// 加载更多数据
    /// </summary>
    /// <param name="loadingAction"></param>
    public static void LoadMoreDatas(Action loadingAction, Action<bool, string> completeAction)
    {
        // Incremented before the request so the URL asks for the next page; a failure rolls it
        // back, so page 2 requests 3 and returns to 2 on error.
        pageIndex +=1;
        GetShippingOrderList(loadingAction, (bool success, string err) =>
        {
            if (!success)
            {
                pageIndex -= 1;
            }
            if (null != completeAction)
            {
                completeAction(success, err);
            }
        }, true);
    }

    /// <summary>
    /// 获取发货订单列表
    /// </summary>
    public static void GetShippingOrderList(Action loadingAction, Action<bool, string> completeAction, bool isLoadMore)
    {
        // CheckToken gets no loading callback; the caller's loadingAction runs only after the
        // token check succeeds, just before the HTTP request.
        TokenManager.CheckToken(null, (bool succ, string err) =>
        {
            if (succ)
            {
                if (null != loadingAction)
                {
                    loadingAction();
                }

                string url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/bag/orderPage");
                url += string.Format("?pageIndex={0}&pageSize={1}", pageIndex, pageSize);

                APIManager.GetHttp(url, null,
                
                    (GetShippingOrderResponse response) =>
                    {
                        // A null response counts as success: on refresh it empties the list, and
                        // completeAction later reports true with no rows.
                        if(!isLoadMore && (null == response || response.errCode == 0))
                        {
                            GetShippingOrder().Clear();
                        }
                       
                        if (null != response)
                        {
                            if (response.errCode != 0)
                            {
                                if (null != completeAction)
                                {
                                    // A server error code is mapped to a localized message; no
                                    // rows are added and hasMoreData is not changed.
                                    completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                                }
                                return;
                            }
                            if (null != response.data && null != response.data.list)
                            {
                                // An empty or short page sets hasMoreData to false; a null list
                                // leaves the previous value.
                                ShippingOrderManager.hasMoreData = response.data.list.Count < ShippingOrderManager.pageSize ? false : true;
                                if (response.data.list.Count > 0)
                                {
                                    foreach (var detail in response.data.list)
                                    {
                                        // Each item becomes a fresh ShippingOrder with the listed
                                        // fields copied across; other response fields are dropped.
                                        ShippingOrder model = new ShippingOrder();
                                        model.id = detail.id;
                                        model.createTime = detail.createTime;
                                        model.updateTime = detail.updateTime;
                                        model.fullName = detail.fullName;
                                        model.phone = detail.phone;
                                        model.email = detail.email;
                                        model.type = detail.type;
                                        model.address = detail.address;
                                        model.orderNo = detail.orderNo;


                                        GetShippingOrder().Add(model);
                                    }
                                }
                            }
                        }
                        if (null != completeAction)
                        {
                            completeAction(true, string.Empty);
                        }

                    }, (EMErrorCode error) =>
                    {
                        if (null != completeAction)
                        {
                            // Transport-level failures arrive as an EMErrorCode and are localized
                            // directly.
                            completeAction(false, Localizable.GetErrorString(error));
                        }
                    });
            }
            else
            {
                if (null != completeAction)
                {
                    // If the token check fails, its error string is forwarded as-is and no request
                    // is made.
                    completeAction(false, err);
                }
            }

        }, null);
    }

    public static void GetShippingOrderDetail(string id, Action loadingAction, Action<bool, string> completeAction)
    {
        TokenManager.CheckToken(null, (bool succ, string err) =>
        {
            if (succ)
            {
                if (null != loadingAction)
                {
                    loadingAction();
                }

                string url = RequestUrls.GetLocalApiUrl(HostManager.productHost, "base/bag/order");
                // The id becomes the last path segment, inserted without escaping.
                url += string.Format("/{0}", id);

                APIManager.GetHttp(url, null,

                    (GetShippingOrderDetailsResponse response) =>
                    {
                        // An error reply returns before any field is written, so the previous
                        // details remain readable.
                        if (response != null && response.errCode != 0)
                        {
                            if (null != completeAction)
                            {
                                completeAction(false, Localizable.GetErrorString(Localizable.DefineErrorCode(response.errCode)));
                            }
                            return;
                        }
                        if (response != null && response.data != null)
                        {
                            // Fields are overwritten on the shared details object in place, so
                            // anything already holding it sees the new order.
                            shippingOrderDetails.id = response.data.id;
                            shippingOrderDetails.createTime = response.data.createTime;
                            shippingOrderDetails.updateTime = response.data.updateTime;
                            shippingOrderDetails.type = response.data.type;
                            shippingOrderDetails.orderNo = response.data.orderNo;
                            shippingOrderDetails.remark = response.data.remark;
                            // The items list is static on ShippingOrderDetails and is emptied
                            // first, so after a successful reply it holds only this order's items.
                            ShippingOrderDetails.GetOrderItems().Clear();
                            if (response.data.orderItems != null && response.data.orderItems.Count > 0)
                            {
                                foreach (var detail in response.data.orderItems)
                                {
                                    OrderItems model = new OrderItems();
                                    model.id = detail.id;
                                    model.productName = detail.productName;
                                    model.productId = detail.productId;
                                    model.productNo = detail.productNo;
                                    model.picture = detail.picture;
                                    model.detailPicture = detail.detailPicture;
                                    model.cashCoupon = detail.cashCoupon;

                                    ShippingOrderDetails.GetOrderItems().Add(model);
                                }
                            }
                        }
                        // A null response or null data still reports success, with the details
                        // left as they were.
                        if (null != completeAction)
                        {
                            completeAction(true, string.Empty);
                        }

                    }, (EMErrorCode error) =>
                    {
                        if (null != completeAction)
                        {
                            completeAction(false, Localizable.GetErrorString(error));
                        }
                    });
            }
            else
            {
                if (null != completeAction)
                {
                    completeAction(false, err);
                }
            }

        }, null);
    }
}
