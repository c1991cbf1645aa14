/*
 * Shows a scrolling list of purchasable coin packs with pull-to-refresh, runs in-app purchases for
 * them and shows the result popups. GetProducts loads the packs from RechargeManager and registers
 * them with UnityIAPManager. OnIAPInit then replaces productList and calls
 * OnDataSourceRefreshFinished. Update builds the list view once products exist, with index 0
 * reserved for a refresh tip row whose look follows mLoadingTipStatus. A purchase runs from
 * RechargeItemClick to the confirm popup to the store; the receipt event calls PaymentSuccess,
 * which reloads packs and user info and shows the success popup.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using I2.Loc;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;
using Logger = UnityEngine.Logger;

public class RechargeViewController : BaseViewController
{
	/// <summary>
	/// Replaced as a whole by GetProducts and OnIAPInit rather than changed in place; list view row
	/// i+1 shows productList[i].
	/// </summary>
	public List<RechargeProduct> productList = new List<RechargeProduct>();
	public RectTransform rtContent;
	public LoopListView2 mLoopListView;
	public Button buttonExchange;
	public Button buttonBack;
	public LoopListViewItem2 refreshItem;
	/// <summary>
	/// Coin amount of the pending purchase, kept between the item click and the success popup;
	/// ShowSuccess resets it to 0, and 0 makes PaymentSuccess look the product up by store id.
	/// </summary>
	int purchaseAmount;
	RechargeProduct product;
	
	
	public LoopListViewItem2 itemPrefab;
	public bool isRefresh = false;
	public bool isLoadmore= false;
	/// <summary>
	/// Pull-to-refresh state: None, WaitRelease while pulled far enough, WaitLoad while fetching,
	/// Loaded while the success tip shows.
	/// </summary>
	LoadingTipStatus mLoadingTipStatus;
	int mListItemTotalCount;
	/// <summary>
	/// Seconds the "RefreshSuccess" tip has left; set to 0.7 in OnDataSourceRefreshFinished and
	/// counted down in UpdateTip.
	/// </summary>
	float mDataLoadedTipShowLeftTime;
	/// <summary>
	/// Height of the tip row, and also how far the content must be pulled down before release
	/// triggers a refresh.
	/// </summary>
	private float mLoadingTipItemHeight = 100;
	/// <summary>
	/// Set once the list view is initialized; later refreshes change the item count with
	/// SetListItemCount instead.
	/// </summary>
	bool isLoad;
	/// <summary>
	/// Only the first fetch shows the full-screen loading overlay; later fetches show progress in
	/// the tip row.
	/// </summary>
	bool isFirstLoad = true;
	UiWebView webView;
	/// <summary>
	/// Starts the pack fetch, hooks the drag callbacks into the list view and subscribes to receipt
	/// verification, which OnDestroy removes again. The exchange button width is set per language
	/// (225 for zh-HK, 280 for en-US) and keeps its height.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		GetProducts();
		EnterPayment();
		mLoopListView.mOnBeginDragRefreshAction = OnBeginDragRefresh;
		mLoopListView.mOnDragingRefreshAction = OnDragingRefresh;
		mLoopListView.mOnEndDragRefreshAction = OnEndDragRefresh;
		InitWebView();
		BindingClick();
		Singleton<GoogleAnalyticsController>.Instance.LogScreen("Purchace_Screen", GetType().ToString());
		SimpleBroadcastEvent.eventOnVerifyReceiptSuccess += PaymentSuccess;

		Debug.Log(LocalizationManager.CurrentLanguageCode);
		if (LocalizationManager.CurrentLanguageCode == "zh-HK")
		{
			this.buttonExchange.GetComponent<RectTransform>().sizeDelta = new Vector2(225, this.buttonExchange.GetComponent<RectTransform>().sizeDelta.y);
		}
		else if (LocalizationManager.CurrentLanguageCode == "en-US")
		{
			this.buttonExchange.GetComponent<RectTransform>().sizeDelta = new Vector2(280, this.buttonExchange.GetComponent<RectTransform>().sizeDelta.y);
		}
	}

	/// <summary>
	/// Creates a new web view object each time the screen starts; a redeemed code triggers a user
	/// info reload.
	/// </summary>
	void InitWebView()
	{
		webView = new GameObject("UiWebView").AddComponent<UiWebView>();
		webView.webViewRedeemCodeCallback += WebView_WebViewRedeemCodeCallback;
	}

	void WebView_WebViewRedeemCodeCallback()
	{
		RefreshUserInfo();
	}
    
	/// <summary>
	/// Reloads user info through RefreshData with the loading overlay shown, then shows either the
	/// error or the "RedeemSuccess" text.
	/// </summary>
	public void RefreshUserInfo()
	{
		this.RefreshData(delegate
		{
			TipManager.Instance().ShowLoading(string.Empty);
		}, delegate(bool success, string error)
		{
			TipManager.Instance().DismissLoading();
			if (!success)
			{
				TipManager.Instance().showTip(error);
			}
			else
			{
				TipManager.Instance().showTip(LocalizationManager.GetTermTranslation("RedeemSuccess", true, 0, true, false, null, null));
			}
		});
	}

	void Update()
	{
		UpdateTip();
	}

	void OnDestroy()
	{
		SimpleBroadcastEvent.eventOnVerifyReceiptSuccess -= PaymentSuccess;
	}

	void BindingClick()
	{
		InitExchangeButton();
		this.buttonBack.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BackClick));
	}

	public void BackClick()
	{
		Singleton<SceneChangeManager>.Instance.BackScene();
	}
	
	/// <summary>
	/// The exchange button is hidden while VersionHelper.hiddenMode is set, but its click listener
	/// is added anyway.
	/// </summary>
	void InitExchangeButton()
	{
		this.buttonExchange.onClick.AddListener(new UnityEngine.Events.UnityAction(this.ExchangeClick));
		this.buttonExchange.gameObject.SetActive(!VersionHelper.hiddenMode);
	}
    
	/// <summary>
	/// Maps list view indexes to rows: index 0 is the refresh tip row and index n shows
	/// productList[n-1]. With 3 products the list has 4 items, and index 3 shows productList[2].
	/// Out-of-range indexes and null products give no item.
	/// </summary>
	LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
	{
		if (index < 0 || index > productList.Count)
		{
			return null;
		}
		LoopListViewItem2 item = null;
		
		if (index == 0)
		{
			item = listView.NewListViewItem("ReFreshAndLoadMoreItem");
			UpdateRefreshTip(item);
			return item;
		}

		int dataIndex = index - 1;
		
		RechargeProduct data = productList[dataIndex];
		if (data == null)
		{
			return null;
		}

		item = listView.NewListViewItem(itemPrefab.name);
		var itemScript = item.GetComponent<NewRechargeItem>();
		itemScript.showBuyConfirmPopUp = RechargeItemClick;

		
		// Init runs only once per item object, while SetItemData runs on every fetch, so a reused
		// item always shows its current row's data.
		if (item.IsInitHandlerCalled == false)
		{
			item.IsInitHandlerCalled = true;
			itemScript.Init();
		}
    
		itemScript.SetItemData(data, dataIndex);
		return item;
	}

	/// <summary>
	/// Polled every frame. It initializes the list view once, with one extra item for the tip row,
	/// as soon as products exist; with no products the list is never built. When the Loaded tip
	/// times out it sets the state back to None, collapses the tip row, moves it up by its height
	/// and reports the size change so the layout recalculates.
	/// </summary>
	void UpdateTip()
	{
		if (productList != null)
		{
			mListItemTotalCount = productList.Count;
			if (mListItemTotalCount == 0)
			{
				return;
			}
			if (!isLoad)
			{
				if (productList != null)
				{
					isLoad = true;
					mLoopListView.InitListView(mListItemTotalCount+1,OnGetItemByIndex);
				}
			}
			
			if (mLoopListView.ShownItemCount == 0)
			{
				return;
			}

			if (mLoadingTipStatus == LoadingTipStatus.Loaded)
			{
				mDataLoadedTipShowLeftTime -= Time.deltaTime;
				if (mDataLoadedTipShowLeftTime <= 0)
				{
					mLoadingTipStatus = LoadingTipStatus.None;
					LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(0);
					if (item == null)
					{
						return;
					}

					UpdateRefreshTip(item);
					item.CachedRectTransform.localPosition = new Vector3(0, -mLoadingTipItemHeight, 0);
					mLoopListView.OnItemSizeChanged(0);
				}
			}
		}

	}

	/// <summary>
	/// None hides the tip and gives it zero height; the other three states show their localized
	/// text at the full tip height.
	/// </summary>
	void UpdateRefreshTip(LoopListViewItem2 item)
	{
		if (item == null)
		{
			return;
		}

		RefreshAndLoadMoreItem itemScript = item.GetComponent<RefreshAndLoadMoreItem>();
		if(itemScript == null)
		{
			return;
		}
		if (mLoadingTipStatus == LoadingTipStatus.None)
		{
			itemScript.mRoot.SetActive(false);
			item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
		}
		else if (mLoadingTipStatus == LoadingTipStatus.WaitRelease)
		{
			itemScript.mRoot.SetActive(true);
			itemScript.mText.text = LocalizationManager.GetTermTranslation("ReleaseToRefresh", true, 0, true, false, null, null);
			item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
		}
		else if (mLoadingTipStatus == LoadingTipStatus.WaitLoad)
		{
			itemScript.mRoot.SetActive(true);
			itemScript.mText.text = LocalizationManager.GetTermTranslation("Loading", true, 0, true, false, null, null);
			item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
		}
		else if (mLoadingTipStatus == LoadingTipStatus.Loaded)
		{
			itemScript.mRoot.SetActive(true);
			itemScript.mText.text = LocalizationManager.GetTermTranslation("RefreshSuccess", true, 0, true, false, null, null);
			item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
		}
	}

	void OnBeginDragRefresh()
	{
		
	}
    
	/// <summary>
	/// Acts only in None or WaitRelease. Pulling the content below -mLoadingTipItemHeight switches
	/// None to WaitRelease. For example, y = -120 with height 100 shows "ReleaseToRefresh", and
	/// returning to y = -80 switches back to None and hides the tip.
	/// </summary>
	void OnDragingRefresh()
	{
		if (mLoopListView.ShownItemCount == 0)
		{
			return;
		}
		if (mLoadingTipStatus != LoadingTipStatus.None && mLoadingTipStatus != LoadingTipStatus.WaitRelease)
		{
			return;
		}
		LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(0);
		if (item == null)
		{
			return;
		}
		ScrollRect sr = mLoopListView.ScrollRect;
		if (sr.content.localPosition.y < -mLoadingTipItemHeight) {

			if (mLoadingTipStatus != LoadingTipStatus.None)
			{
				return;
			}
			mLoadingTipStatus = LoadingTipStatus.WaitRelease;
			UpdateRefreshTip(item);
			item.GetComponent<RectTransform>().localPosition = new Vector3(0,mLoadingTipItemHeight,0);
		} else {

			if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
			{
				return;
			}
			mLoadingTipStatus = LoadingTipStatus.None;
			UpdateRefreshTip(item);
			item.GetComponent<RectTransform>().localPosition =  new Vector3(0,0,0);
		}
		
	}

	/// <summary>
	/// OnItemSizeChanged runs before the state check, so the layout updates on every release. Only
	/// a release in WaitRelease moves to WaitLoad and starts a new fetch.
	/// </summary>
	void OnEndDragRefresh()
	{
		if (mLoopListView.ShownItemCount == 0)
		{
			return;
		}
		if (mLoadingTipStatus != LoadingTipStatus.None && mLoadingTipStatus != LoadingTipStatus.WaitRelease)
		{
			return;
		}
			
		LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(0);
		if (item == null)
		{
			return;
		}
		mLoopListView.OnItemSizeChanged(item.ItemIndex);
		
		if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
		{
			return;
		}
		mLoadingTipStatus = LoadingTipStatus.WaitLoad;
		UpdateRefreshTip(item);
		//refresh
		
		GetProducts();
	}

	/// <summary>
	/// Acts only while in WaitLoad. It switches to Loaded with a 0.7 second tip, resizes the list
	/// to productList.Count+1 and redraws the shown rows with the new data.
	/// </summary>
	public void OnDataSourceRefreshFinished()
	{
		if (mLoopListView.ShownItemCount == 0)
		{
			return;
		}
		if(mLoadingTipStatus == LoadingTipStatus.WaitLoad)
		{
			mLoadingTipStatus = LoadingTipStatus.Loaded;
			mDataLoadedTipShowLeftTime = 0.7f;
			LoopListViewItem2 item  = mLoopListView.GetShownItemByItemIndex(0);
			mLoopListView.SetListItemCount(productList.Count+1, false);
			UpdateRefreshTip(item);
			mLoopListView.RefreshAllShownItem();
		}
	}

	public void ExchangeClick()
	{
		this.webView.LoadUrl(this.GetExchangeUrl());
		this.webView.ShowUiWebView();
	}

	/// <summary>
	/// The loading callback enters WaitLoad. On success the packs are copied into a new list and
	/// passed to UnityIAPManager: Init on its first use, AddNewProduct afterwards. Both report back
	/// to OnIAPInit. On failure a tip appears only if an error text came back.
	/// </summary>
	public void GetProducts()
	{
		RechargeManager.GetPacks(delegate()
		{
			this.mLoadingTipStatus = LoadingTipStatus.WaitLoad;
			if (this.isFirstLoad)
			{
				this.isFirstLoad = false;
				TipManager.Instance().ShowLoading(string.Empty);
			}
		}, delegate(bool success, string error)
		{
			LogHelper.Info("RechargeViewModel GetProducts");
			if (success)
			{
				List<RechargeProduct> list = new List<RechargeProduct>();
				foreach (RechargeProduct rechargeProduct in RechargeManager.GetProducts())
				{
					list.Add(rechargeProduct);
				}
				this.productList = list;
				LogHelper.Info(string.Format("ProductList_OnValueChanged count = {0}", this.productList.Count));
				if (!Singleton<UnityIAPManager>.Instance.isInit)
				{
					Singleton<UnityIAPManager>.Instance.Init(productList, OnIAPInit);
				}
				else
				{
					Singleton<UnityIAPManager>.Instance.AddNewProduct(productList, OnIAPInit);
				}				
			}
			else if (!string.IsNullOrEmpty(error))
			{
				TipManager.Instance().showTip(error);
			}
			
			this.mLoadingTipStatus = LoadingTipStatus.Loaded;
			TipManager.Instance().DismissLoading();
		});
	}

	/// <summary>
	/// On success the list becomes the products UnityIAPManager returns for the current list; on
	/// failure it becomes empty. Either way the refresh finishes.
	/// </summary>
	private void OnIAPInit(bool success)
	{
		if (success)
		{
			this.productList = Singleton<UnityIAPManager>.Instance.GetProducts(this.productList);
			OnDataSourceRefreshFinished();
		}
		else
		{
			this.productList = new List<RechargeProduct>();
			OnDataSourceRefreshFinished();
		}
	}

	public void RefreshData(Action loadingAction, Action<bool, string> completeAction)
	{
		UserManager.GetUserInfo(loadingAction, completeAction);
	}
	/// <summary>
	/// Reports which scene the payment screen was entered from; any scene other than room or user
	/// info is reported as HomeScene.
	/// </summary>
	public void EnterPayment()
	{
		if (Singleton<SceneChangeManager>.Instance.lastSceneState == SceneState.ROOM_SCENE)
		{
			AppsFlyerHandler.EnterPayment("RoomScene");
		}
		else if (Singleton<SceneChangeManager>.Instance.lastSceneState == SceneState.USER_INFO_SCENE)
		{
			AppsFlyerHandler.EnterPayment("UserInfoScene");
		}
		else
		{
			AppsFlyerHandler.EnterPayment("HomeScene");
		}
	}
 

	public string GetExchangeUrl()
	{
		return URLManager.GetExchangeCodeUrl(UserManager.GetUser().accessToken);
	}

	/// <summary>
	/// The amount shown is coins plus bonus; for example, mCoin 100 and mCoinBonus 20 show 120. The
	/// safety message appears when the user's isXptBinded flag is false.
	/// </summary>
	public void RechargeItemClick(RechargeProduct product)
	{
		this.product = product;
		purchaseAmount = (product.mCoin + product.mCoinBonus);
		BuyMCoinConfirmPopupView popup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.BuyMCoinConfirmPopup) as BuyMCoinConfirmPopupView;
		popup.amountText = this.purchaseAmount.ToString();
		popup.showSafeMessage = !UserManager.GetUser().isXptBinded;
		popup.onButtonClick = this.BuyConfirmPopUpClick;
	}

    /// <summary>
    /// Only the "ButtonYes" button starts the store purchase; the price is stored for the purchase
    /// report in PaymentSuccess.
    /// </summary>
    public void BuyConfirmPopUpClick(PopupView popup, Button button)
	{
		if (button.name == "ButtonYes")
		{
			Singleton<UnityIAPManager>.Instance.PurchaseProduct(product.storeInfo);
			purchasePrice = product.currencyPrice;
		}
	}

	/// <summary>
	/// Parses a JSON payment result. Unparseable JSON shows the failure popup and a JSON error tip.
	/// Error code 40015 opens OverLimitPopup, and any other positive code shows the failure popup
	/// with its localized error. Otherwise the payment counts as a success.
	/// </summary>
	void PayResult(string result)
	{
		TipManager.Instance().DismissLoading();
		LogHelper.Info(string.Format("PayResult {0}", result));
		PayResult data = JsonHelper.GetData<PayResult>(result);

		if (data == null)
		{
			ShowFailed();
			TipManager.Instance().showTip(Localizable.GetErrorString(EMErrorCode.APP_JSON_ERROR));
			return;
		}
		if (data.error_code > 0)
		{
			if (data.error_code == 40015)
			{
				Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.OverLimitPopup);
			}
			else
			{
				ShowFailed();
				TipManager.Instance().showTip(Localizable.GetErrorString((EMErrorCode)data.error_code));
			}
				return;
		}
        
		LogHelper.Info(string.Format("PayResult status:{0} errCode:{1} errMessage:{2}", data.status, data.error_code, data.message));
		this.PaymentSuccess();
	}
	/// <summary>
	/// Called by the receipt event with a store product id. If no purchase was recorded (amount 0),
	/// it finds the product whose storeInfo matches; when several match, the last one wins. It then
	/// reloads packs and user info, and only a successful user reload shows the success popup and
	/// reports the price.
	/// </summary>
	void PaymentSuccess(string productId = "")
	{
		if (!string.IsNullOrEmpty(productId) && purchaseAmount == 0)
		{
			foreach (RechargeProduct rechargeProduct in productList)
			{
				if (rechargeProduct.storeInfo == productId)
				{
					purchaseAmount = (rechargeProduct.mCoin + rechargeProduct.mCoinBonus);
					product = rechargeProduct;
					purchasePrice = rechargeProduct.currencyPrice;
				}
			}
		}
		GetProducts();
		RefreshData(delegate
		{
			TipManager.Instance().ShowLoading(string.Empty);
		}, delegate(bool success, string error)
		{
			TipManager.Instance().DismissLoading();
			if (success)
			{
				ShowSuccess(this.purchaseAmount);
				TipManager.Instance().showTip(LocalizationManager.GetTermTranslation("RechargeSuccess", true, 0, true, false, null, null));
				AppsFlyerHandler.PurhCase(purchasePrice);
			}
			else
			{
				TipManager.Instance().showTip(error);
			}
		});
	}
	/// <summary>
	/// Logs the purchase to analytics, using "No Product Name" when the name is empty. It then
	/// clears product and purchaseAmount, so the next receipt without a click looks the product up
	/// again.
	/// </summary>
	public void ShowSuccess(int number)
	{
		BuyAndRecycleSuccessPopUpView popup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.BuyAndRecycleSuccessPopUp) as BuyAndRecycleSuccessPopUpView;
		popup.amountText = number.ToString();
		popup.currency = "MCOIN";
		string userId = UserManager.GetUser().userId;
		string productName = (!string.IsNullOrEmpty(this.product.productName)) ? product.productName : "No Product Name";
		Singleton<GoogleAnalyticsController>.Instance.LogItem(userId,productName,product.productId.ToString(),product.packId.ToString(), product.currencyPrice,number, product.currencyType);
		product = null;
		purchaseAmount = 0;
	}
	/// <summary>
	/// Clears the pending product but leaves purchaseAmount unchanged.
	/// </summary>
	public void ShowFailed()
	{
		ConfirmPopupView popup = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ConfirmPopup) as ConfirmPopupView;
		popup.title = LocalizationManager.GetTermTranslation("RechargeFailTitle", true, 0, true, false, null, null);
		popup.message = LocalizationManager.GetTermTranslation("RechargeFailMsg", true, 0, true, false, null, null);
		popup.buttonText = LocalizationManager.GetTermTranslation("Confirm", true, 0, true, false, null, null);
		product = null;
	}

	/// <summary>
	/// Set when the purchase is confirmed or the product is looked up by store id; read when the
	/// purchase is reported to AppsFlyer.
	/// </summary>
	private float purchasePrice;
}
