/*
 * Loads the purchasable recharge products, lowers each one's purchase limit by the user's past
 * purchases, and verifies store receipts on the pay server. GetPacks and GetUserPurchase each go
 * through TokenManager.CheckToken first. GetPacks fills the product list and then chains into
 * GetUserPurchase, which needs that list to build its product-ids query. completeAction is called
 * once, at the end of the chain or on the first failure, while loadingAction may run more than
 * once.
 */
using System;
using System.Collections.Generic;

public class RechargeManager {
    /// <summary>
    /// Created lazily by GetProducts, and cleared and refilled by each successful GetPacks
    /// response.
    /// </summary>
    private static List<RechargeProduct> _rechargeProducts;

    public static List<RechargeProduct> GetProducts() {
        if (_rechargeProducts == null) {
            _rechargeProducts = new List<RechargeProduct>();
        }
        return _rechargeProducts;
    }

    //獲取可購買充值方案列表
    public static void GetPacks(Action loadingAction, Action<bool, string> completeAction) {
        // Token check errors go to completeAction unchanged. The final success report comes from
        // GetUserPurchase, not from this method.
        TokenManager.CheckToken(loadingAction, (bool success, string err) => {
            if (success) {
                if (loadingAction != null) {
                    loadingAction();
                }

                string url = RequestUrls.GetApiUrl(HostManager.memberHost, "getMCoinProductList");
                url += string.Format("?store-type={0}", 2);
                APIManager.GetHttp<GetPacksResponse>(url, null, (response) => {
                    // The list is cleared before the null check, so a null response leaves an
                    // empty list, and GetUserPurchase then sends an empty id string.
                    GetProducts().Clear();
                    if (response != null && response.packs.Count > 0) {
                        foreach (PackResponse item in response.packs) {
                            if (item.products != null && item.products.Count > 0) {
                                foreach (ProductResponse pr in item.products) {
                                    // Packs are flattened: each product in a pack becomes one
                                    // RechargeProduct carrying that pack's id, type and time
                                    // window.
                                    RechargeProduct rechargeProduct = new RechargeProduct();
                                    rechargeProduct.productId = pr.product_id;
                                    rechargeProduct.productName = pr.product_name_key;
                                    rechargeProduct.currencyType = pr.currency_type;
                                    rechargeProduct.currencyPrice = pr.currency_price;
                                    rechargeProduct.mCoin = pr.m_coin_base;
                                    rechargeProduct.mCoinBonus = pr.m_coin_bonus;
                                    rechargeProduct.purchaseLimit = pr.purchase_limit;
                                    rechargeProduct.storeInfo = pr.store_info;
                                    rechargeProduct.packId = item.pack_id;
                                    rechargeProduct.packType = item.pack_type;
                                    rechargeProduct.startTime = (long)item.start_time;
                                    rechargeProduct.endTime = (long)item.end_time;
                                    GetProducts().Add(rechargeProduct);
                                }
                            }
                        }
                    }
                    GetUserPurchase(loadingAction, completeAction);//充值記錄
                }, (error) => {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(error));
                    }
                });
            } else {
                if (completeAction != null) {
                    completeAction(false, err);
                }
            }
        }, null, string.Empty);
    }

    //獲取充值限制數據
    public static void GetUserPurchase(Action loadingAction, Action<bool, string> completeAction) {
        // Reads the current product list, so it belongs after GetPacks has filled it.
        TokenManager.CheckToken(loadingAction, (bool success, string err) => {
            if (success) {
                if (loadingAction != null) {
                    loadingAction();
                }

                string url = RequestUrls.GetApiUrl(HostManager.memberHost, "getUserPurchase");
                url += string.Format("?product-ids={0}", GetProductIds());
                APIManager.GetHttp<GetUserPurchaseResponse>(url, null, (response) => {
                    Dictionary<int, int> purchaseDir = new Dictionary<int, int>();
                    // If the server repeats a product id, the last count wins.
                    foreach (var purchase in response.purchase_counts) {
                        if (purchaseDir.ContainsKey(purchase.product_id)) {
                            purchaseDir[purchase.product_id] = purchase.purchase_count;
                        }
                        else {
                            purchaseDir.Add(purchase.product_id, purchase.purchase_count);
                        }
                    }
                    foreach (RechargeProduct rechargeProduct in GetProducts()) {
                        if (purchaseDir.ContainsKey(rechargeProduct.productId)) {
                            // Turns the limit into the remaining count; for example, a limit of 5
                            // with 2 past purchases becomes 3. Products with no purchase record
                            // keep their limit.
                            rechargeProduct.purchaseLimit = rechargeProduct.purchaseLimit - purchaseDir[rechargeProduct.productId];
                        }
                    }
                    if (completeAction != null) {
                        completeAction(true, string.Empty);
                    }
                }, (error) => {
                    if (completeAction != null) {
                        completeAction(false, Localizable.GetErrorString(error));
                    }
                });
            } else {
                if (completeAction != null) {
                    completeAction(false, err);
                }
            }
        }, null, string.Empty);
    }

    //驗證收據
    public static void VerifyReceipt(Action loadingAction, Action<bool, EMErrorCode> completeAction, string body = null) {
        // Unlike the other calls, reports an EMErrorCode rather than localized text, with SUCCESS
        // on success. The body is posted as given.
        if (loadingAction != null) {
            loadingAction();
        }

        string url = string.Format("{0}{1}", URLManager.GetPayUrl(), "verifyReceipt");
        APIManager.PostHttp<BaseResponse>(url, null, body, (response) => {
            if (response != null) {
                if (response.errCode != 0) {
                    if (completeAction != null) {
                        completeAction(false, Localizable.DefineErrorCode(response.errCode));
                    }
                    return;
                }

                if (completeAction != null) {
                    completeAction(true, EMErrorCode.SUCCESS);
                }
            }
        }, (error) => {
            if (completeAction != null) {
                completeAction(false, error);
            }
        });
    }

    /// <summary>
    /// Joins the product ids with commas; for example, 101 and 102 give "101,102". An empty list
    /// gives an empty string.
    /// </summary>
    private static string GetProductIds() {
        string productIds = string.Empty;
        foreach (RechargeProduct rechargeProduct in GetProducts()) {
            if (!string.IsNullOrEmpty(productIds)) {
                productIds += ",";
            }
            productIds += rechargeProduct.productId.ToString();
        }
        return productIds;
    }
}
