/*
 * Wraps Unity IAP for top-up products. Init registers each RechargeProduct's storeInfo id and
 * starts UnityPurchasing, and the store answers through the IStoreListener callbacks in this
 * class. The init callback is kept in _initCallback and fired once, then cleared, by
 * OnInitialized, OnInitializeFailed or a successful additional fetch. A purchase runs from
 * PurchaseProduct, which shows a loading tip and calls InitiatePurchase, to ProcessPurchase, which
 * keeps the product in _pendingProduct and sends its receipt to RechargeManager.VerifyReceipt. The
 * verification result decides whether the purchase is confirmed with the controller and which
 * popup appears. Every branch of that result clears the pending product and dismisses the loading
 * tip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class UnityIAPManager : Singleton<UnityIAPManager>, IStoreListener
{
    private IStoreController _controller;
    private IExtensionProvider _provider;
    private ConfigurationBuilder _builder;
    /// <summary>
    /// Holds the one purchase whose receipt is being verified. While it is non-null,
    /// ProcessPurchase starts no other verification, and the verification callback resets it to
    /// null.
    /// </summary>
    private UnityEngine.Purchasing.Product _pendingProduct;
    /// <summary>
    /// Set by Init or AddNewProduct and cleared after its first invocation, so a later store
    /// callback does not call it again.
    /// </summary>
    private Action<bool> _initCallback;

    public bool isInit
    {
        get
        {
            // Both fields are set together in OnInitialized, so this is true only after the store
            // has reported a successful initialization.
            return _controller != null && _provider != null;
        }
    }

    public void Init(List<RechargeProduct> products, Action<bool> initCallback)
    {
        _initCallback = initCallback;

        // Create a builder, first passing in a suite of Unity provided stores.
        _builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (RechargeProduct product in products)
        {
            // Each storeInfo becomes the product id and is registered as Consumable.
            // PurchaseProduct and GetProducts later look products up by this same id.
            _builder.AddProduct(product.storeInfo, ProductType.Consumable);
        }
        // Initialization is asynchronous. The result arrives at OnInitialized or
        // OnInitializeFailed, which call the stored initCallback.
        UnityPurchasing.Initialize(this, _builder);
    }

    /// <summary>
    /// iOS only
    /// iOS 2021/5 後改用此方法: https://docs.unity3d.com/Manual/UnityIAPImplementingAdditionalStore.html
    /// </summary>
    /// <param name="products"></param>
    /// <param name="initCallback"></param>
    public void AddNewProduct(List<RechargeProduct> products, Action<bool> initCallback)
    {
        // Requires a completed Init, because _controller is read directly. Only ids the controller
        // does not know yet are collected: with three products of which one is unknown, one
        // definition is fetched.
        HashSet<ProductDefinition> needFetchProducts = new HashSet<ProductDefinition>();
        foreach (RechargeProduct product in products)
        {
            UnityEngine.Purchasing.Product p = _controller.products.WithID(product.storeInfo);
            if (p == null)
            {
                needFetchProducts.Add(new ProductDefinition(product.storeInfo, ProductType.NonConsumable));
            }
        }
        if (needFetchProducts.Count > 0)
        {
            _initCallback = initCallback;
            // Success goes to OnFetchAdditionalProductSuccess and failure reuses
            // OnInitializeFailed, so initCallback receives true or false through the same
            // stored-callback path as Init.
            _controller.FetchAdditionalProducts(needFetchProducts, OnFetchAdditionalProductSuccess, OnInitializeFailed);
        }
        else
        {
            // When every id is already known, the callback runs immediately and synchronously with
            // true, and _initCallback is left as it was.
            initCallback(true);
        }
    }

    public List<RechargeProduct> GetProducts(List<RechargeProduct> products)
    {
        // Keeps the input order and drops products the controller does not list, so the result can
        // be shorter than the input.
        List<RechargeProduct> rsList = new List<RechargeProduct>();
        foreach (RechargeProduct product in products)
        {
            UnityEngine.Purchasing.Product p = _controller.products.WithID(product.storeInfo);
            if (p != null)
            {
                rsList.Add(product);
            }
        }
        return rsList;
    }

    private void OnFetchAdditionalProductSuccess()
    {
        if (_initCallback != null)
        {
            _initCallback(true);
            _initCallback = null;
        }
    }

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider provider)
    {
        Debug.Log("OnInitialized");
        _controller = controller;
        _provider = provider;
        if (_initCallback != null)
        {
            _initCallback(true);
            _initCallback = null;
        }
    }

    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    ///
    /// Note that this will not be called if Internet is unavailable; Unity IAP
    /// will attempt initialization until it becomes available.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed:" + error);
        if (_initCallback != null)
        {
            _initCallback(false);
            _initCallback = null;
        }
    }

    /// <summary>
    /// Called when a purchase fails.
    /// </summary>
    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason reason)
    {
        Debug.Log("OnPurchaseFailed:" + reason);
        // Dismisses the loading tip that the private PurchaseProduct showed before
        // InitiatePurchase.
        TipManager.Instance().DismissLoading();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // While an earlier receipt is still being verified, a new purchase event is returned as
        // Complete without being stored or verified.
        if (_pendingProduct != null)
        {
            return PurchaseProcessingResult.Complete;
        }
        _pendingProduct = args.purchasedProduct;

        VerifyReceipt();
        return PurchaseProcessingResult.Complete;
    }

    void VerifyReceipt()
    {
        // The product receipt is read as a ReceiptJson whose Payload is itself JSON. That Payload
        // is parsed again as an AndroidReceiptJson, and the device type is fixed to android.
        ReceiptJson receipt = JsonUtility.FromJson<ReceiptJson>(_pendingProduct.receipt);
        string receiptStr = string.Empty;
        string signature = string.Empty;
        string device_type = string.Empty;

        device_type = "android";

        AndroidReceiptJson android_receipt = JsonUtility.FromJson<AndroidReceiptJson>(receipt.Payload);
        receiptStr = WWW.EscapeURL(android_receipt.json);
        signature = WWW.EscapeURL(android_receipt.signature);

        string jsonstr = "{";
        // The request body is assembled by string formatting with the keys product-id,
        // transaction-id, receipt, signature and device-type. Only the receipt and the signature
        // were URL-escaped before insertion.
        jsonstr += string.Format("\"product-id\":\"{0}\", \"transaction-id\":\"{1}\", \"receipt\":\"{2}\", \"signature\":\"{3}\", \"device-type\":\"{4}\"",
            _pendingProduct.definition.storeSpecificId, receipt.TransactionID, receiptStr, signature, device_type);
        jsonstr += "}";

        RechargeManager.VerifyReceipt(
        () =>
        {
            // Shows the loading tip while the server checks the receipt. The result callback
            // dismisses it at the end of every branch.
            TipManager.Instance().ShowLoading(string.Empty);

        },
        (success, error) =>
        {
            if (success)
            {
                // The purchase is confirmed with the store controller only after the server has
                // accepted the receipt.
                ConfirmPendingPurchase(_pendingProduct);
                // The id is read before _pendingProduct is cleared, because reading it afterwards
                // would dereference null.
                string productId = _pendingProduct.definition.storeSpecificId;
                _pendingProduct = null;

                // 通知 移除該項道具
                SimpleBroadcastEvent.VerifyReceiptSuccessed(productId);
            }
            else
            {
                // API_RESPONSE_ERROR_40011 is the only failure that still confirms the pending
                // purchase with the store. Other errors clear it unconfirmed, and both failure
                // branches show a popup that points the player to customer support.
                if (error == EMErrorCode.API_RESPONSE_ERROR_40011)
                {
                    ConfirmPendingPurchase(_pendingProduct);
                    _pendingProduct = null;

                    ConfirmPopupView popup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ConfirmPopup) as ConfirmPopupView;
                    popup.title = "驗証失敗";
                    popup.message = "請聯絡客服\ncs_game@support.example";
                    popup.buttonText = "確定";
                }
                else
                {
                    _pendingProduct = null;

                    ConfirmPopupView popup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ConfirmPopup) as ConfirmPopupView;
                    popup.title = "發生錯誤";
                    popup.message = "請聯絡客服\ncs_game@support.example";
                    popup.buttonText = "確定";
                }
            }
            TipManager.Instance().DismissLoading();
        },
        jsonstr
        );
    }

    /// <summary>
    /// Buy the product by product id
    /// </summary>
    /// <param name="productId"></param>
    public void PurchaseProduct(string productId)
    {
        // Looks the id up among the controller's products. If setup has not finished or the id is
        // unknown, it only logs and returns, so no loading tip is shown.
        if (!isInit)
        {
            Debug.Log(string.Format("Fail to PurchaseProduct:{0}. UnityPurchasingManager has not setup", productId));
            return;
        }

        UnityEngine.Purchasing.Product findProduct = _controller.products.WithID(productId);
        if (findProduct == null)
        {
            Debug.Log(string.Format("Fail to PurchaseProduct:{0}. Can not find the product by id", productId));
            return;
        }
        PurchaseProduct(findProduct);
    }

    /// <summary>
    /// Buy the product
    /// </summary>
    /// <param name="product"></param>
    private void PurchaseProduct(UnityEngine.Purchasing.Product product)
    {
        if (product == null)
        {
            return;
        }

        if (!isInit)
        {
            Debug.Log(string.Format("Fail to PurchaseProduct:{0}. UnityPurchasingManager has not setup", product.definition.id));
            return;
        }
        // This loading tip is dismissed later by OnPurchaseFailed or by the receipt verification
        // callback.
        TipManager.Instance().ShowLoading(string.Empty);
        _controller.InitiatePurchase(product);
    }

    /// <summary>
    /// Returns false without touching the store when the product is null or setup has not finished.
    /// Returns true once the controller has been told to confirm.
    /// </summary>
    bool ConfirmPendingPurchase(UnityEngine.Purchasing.Product product)
    {
        if (product == null)
        {
            return false;
        }
        if (!isInit)
        {
            Debug.Log(string.Format("Fail to ConfirmPendingPurchase with Product:{0}. UnityPurchasingManager has not setup", product.definition.id));
            return false;
        }
        _controller.ConfirmPendingPurchase(product);
        return true;
    }
}
