/*
 * Runs a backpack screen that lists the user's products in a SuperScrollView LoopListView2 and has
 * three tabs: normal (recycle for XPT), postal and cash. RefreshData and LoadMoreData ask
 * BackpackManager for data. Their result callbacks go through SetData, which rebuilds backpackList
 * and calls UpdateBackpackList. That method initialises the list view the first time, and later
 * hands off to the load-more or refresh completion handler depending on the page index. The list
 * always has a tip item at index 0, then the products, and a loading tip at the end only while
 * more data exists. One shared mLoadingTipStatus value (None, WaitRelease, WaitLoad, Loaded) is
 * moved along by the drag callbacks, the request callbacks and the countdown in Update. Selection
 * is stored as isCheck on the products held by BackpackManager, and RefreshSelectedCount and
 * RefreshRecoverButton turn it into the confirm button's label, enabled state and listener.
 */
using System.Collections.Generic;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen controller built on BaseViewController; Start wires the list callbacks and buttons after
/// Init has already started the first data request.
/// </summary>
public class BackpackViewController : BaseViewController
{
    //------------------------------------------------------------------------------------
    public RectTransform rtContent;
    /// <summary>
    /// Item indices here are 0 for the refresh tip, 1 to Count for products, and Count+1 for the
    /// load-more tip, which exists only while more data is available.
    /// </summary>
    public LoopListView2 mLoopListView;
    /// <summary>
    /// The refresh tip at the top and the load-more tip at the bottom both use this prefab, looked
    /// up by its name in NewListViewItem.
    /// </summary>
    public LoopListViewItem2 refreshPrefab;
    public LoopListViewItem2 itemPrefab;
    /// <summary>
    /// Height given to either tip item while it is visible; it is also the pull distance both drag
    /// handlers compare against.
    /// </summary>
    private float mLoadingTipItemHeight = 100;
    /// <summary>
    /// SetData replaces this list with a new one, while RefreshData clears it in place before a
    /// request.
    /// </summary>
    public List<BackpackProduct> backpackList = new List<BackpackProduct>();
    /// <summary>
    /// One state shared by the top and bottom tips, so a pull-to-refresh and a load-more cannot
    /// both be in progress.
    /// </summary>
    private LoadingTipStatus mLoadingTipStatus = LoadingTipStatus.None;
    /// <summary>
    /// Counted down in Update only while the state is Loaded; this class only ever sets it to 0, so
    /// the first such Update already ends the countdown.
    /// </summary>
    private float mDataLoadedTipShowLeftTime = 0;

    //-------------------------------------------------------------------------------------
    private bool isLoad = false;
    private const int maxRecycle = 10;
    public GameObject bindXPT;
    public Button backBtn;
    public Button buttonAll;
    public Button buttonElectronicVolume;
    public Button buttonPostal;
    public Button buttonConfirm;
    /// <summary>
    /// Current tab; it picks the confirm button's action, label and minimum, and which tab buttons
    /// EnableTabButtons turns back on.
    /// </summary>
    public EMBackPackType type = EMBackPackType.EMBACKPACK_NORMAL;
    public GameObject loadingPlane;
    public Text packNumber;
    public GameObject generalInfoBar;
    public Text recoverTotal;

    public Text headerText;
    public Text InformationTitle;
    
    public Image XPTIcon;
    
    /// <summary>
    /// Number of checked products, recomputed from BackpackManager's list by RefreshSelectedCount.
    /// </summary>
    public int selectedNum = 0;
    public bool userInfoRefresh = false;
    /// <summary>
    /// Minimum checked items before the Recycle button becomes interactable on the normal tab;
    /// postalMinNumber does the same for Ship on the postal tab.
    /// </summary>
    public int recoverMinNumber = 1;
    public int postalMinNumber = 4;
    public int packMaxNumber = 50;

    //-------------------------------------------------------------------------------------
    protected override void Start()
    {
        base.Start();
        // Init disables the tabs and calls RefreshData, which clears the list and calls
        // UpdateBackpackList right away, so the list view is initialised here with only its tip
        // items.
        Init();
        mLoopListView.mOnBeginDragLoadMoreAction = OnBeginDragLoadMore;
        mLoopListView.mOnDragingLoadMoreAction = OnDragingLoadMore;
        mLoopListView.mOnEndDragLoadMoreAction = OnEndDragLoadMore;
        mLoopListView.mOnBeginDragRefreshAction = OnBeginDragRefresh;
        mLoopListView.mOnDragingRefreshAction = OnDragingRefresh;
        mLoopListView.mOnEndDragRefreshAction = OnEndDragRefresh;
        BindingClick();
        // Sets the first confirm button state for the default normal tab, including the Bind mode
        // when no XPT account is bound.
        RefreshRecoverButton();
        Singleton<GoogleAnalyticsController>.Instance.LogScreen("Backpack_Screen", GetType().ToString());
    }

    //----------------------------------------------------------------------------------
    void Update()
    {
        if (null == backpackList)
        {
            return;
        }
        if (mLoopListView.ShownItemCount == 0)
        {
            return;
        }
        // Only the Loaded state has a timed step; when it ends the state returns to None and the
        // top tip collapses.
        if (mLoadingTipStatus == LoadingTipStatus.Loaded)
        {
            mDataLoadedTipShowLeftTime -= Time.deltaTime;
            if (mDataLoadedTipShowLeftTime <= 0)
            {
                mLoadingTipStatus = LoadingTipStatus.None;
                LoopListViewItem2 firstItem = mLoopListView.GetShownItemByItemIndex(0);
                if (null == firstItem)
                {
                    return;
                }
                // With the state now None, UpdateRefreshTip hides the tip and sets its height to
                // 0.
                UpdateRefreshTip(firstItem);
                // Moves the collapsed tip up by the tip height (to y -100 with the default 100),
                // and OnItemSizeChanged(0) then lays the list out again from index 0.
                firstItem.CachedRectTransform.localPosition = new Vector3(0, -mLoadingTipItemHeight, 0);
                mLoopListView.OnItemSizeChanged(0);
            }
        }
    }
    /// <summary>
    /// Sets enabled on the Button components while a request runs; EnableTabButtons undoes this in
    /// the request callbacks.
    /// </summary>
    void TempDisableTabButtons()
    {
        buttonAll.enabled = false;
        buttonElectronicVolume.enabled = false;
        buttonPostal.enabled = false;
    }
    /// <summary>
    /// Turns on only the two tabs that are not current, so the active tab cannot be clicked again.
    /// On POSTAL, for example, All and ElectronicVolume are enabled and Postal stays off.
    /// </summary>
    void EnableTabButtons()
    {
        if (type == EMBackPackType.EMBACKPACK_NORMAL)
        {
            buttonElectronicVolume.enabled = true;
            buttonPostal.enabled = true;
        }
        else if (type == EMBackPackType.EMBACKPACK_POSTAL)
        {
            buttonAll.enabled = true;
            buttonElectronicVolume.enabled = true;
        }
        else if (type == EMBackPackType.EMBACKPACK_CASH)
        {
            buttonAll.enabled = true;
            buttonPostal.enabled = true;
        }
    }

    /// <summary>
    /// Sets the bind panel, the info bar and the confirm button for the current type; the label is
    /// the Text on the button's first child.
    /// </summary>
    void RefreshRecoverButton()
    {
        if (type == EMBackPackType.EMBACKPACK_NORMAL)
        {
            // Unbound normal tab: the button always stays clickable and is labelled Bind. Its
            // listener is replaced with RecoverSumitClicked, which opens the XPoint popup because
            // CanRecycle is false.
            if (!UserManager.GetUser().isXptBinded)
            {
                bindXPT.SetActive(true);
                generalInfoBar.SetActive(false);
                buttonConfirm.interactable = true;
                buttonConfirm.onClick.RemoveAllListeners();
                buttonConfirm.onClick.AddListener(RecoverSumitClicked);
                buttonConfirm.transform.GetChild(0).GetComponent<Text>().text =
                    I2.Loc.LocalizationManager.GetTermTranslation("Bind");
            }
            else
            {
                bindXPT.SetActive(false);
                generalInfoBar.SetActive(true);
                // With recoverMinNumber 1, no selection disables Recycle and one selection enables
                // it. The count appears in the label only when above 0, for example "Recycle(2)".
                buttonConfirm.interactable = selectedNum >= recoverMinNumber ?  true : false; 
                if (selectedNum > 0)
                {
                    buttonConfirm.transform.GetChild(0).GetComponent<Text>().text =
                        string.Format("{0}({1})", I2.Loc.LocalizationManager.GetTermTranslation("Recycle"), selectedNum);
                }
                else
                {
                    buttonConfirm.transform.GetChild(0).GetComponent<Text>().text =
                        string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("Recycle"));
                }
            }
        }
        else if (type == EMBackPackType.EMBACKPACK_POSTAL)
        {
            bindXPT.SetActive(false);
            generalInfoBar.SetActive(true);
            // With postalMinNumber 4, three selected items show "Ship(3)" while the button stays
            // disabled.
            buttonConfirm.interactable = selectedNum >= postalMinNumber ? true : false;
            if (selectedNum > 0)
            {
                buttonConfirm.transform.GetChild(0).GetComponent<Text>().text =
                    string.Format("{0}({1})", I2.Loc.LocalizationManager.GetTermTranslation("Ship"), selectedNum);
            }
            else
            {
                buttonConfirm.transform.GetChild(0).GetComponent<Text>().text =
                    string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("Ship"));
            }
        }
        else
        {
            // The cash tab, or any other type, needs at least one selected item to enable Send.
            bindXPT.SetActive(false);
            generalInfoBar.SetActive(true);
            if (selectedNum > 0)
            {
                buttonConfirm.interactable = true;
                buttonConfirm.transform.GetChild(0).GetComponent<Text>().text =
                    string.Format("{0}({1})", I2.Loc.LocalizationManager.GetTermTranslation("Send"), selectedNum);
            }
            else
            {
                buttonConfirm.interactable = false;
                buttonConfirm.transform.GetChild(0).GetComponent<Text>().text =
                    string.Format("{0}", I2.Loc.LocalizationManager.GetTermTranslation("Send"));
            }
        }
    }

    //--------------------------------------------------------------------------
    void BindingClick()
    {
        backBtn.onClick.AddListener(BackClick);
        buttonAll.onClick.AddListener(TabAllClicked);

        buttonPostal.onClick.AddListener(TabPostClicked);
        buttonElectronicVolume.onClick.AddListener(TabElectronicVolumeClicked);

        // This first confirm listener lasts only until RefreshRecoverButton or ResetConfirmButton
        // clears the listeners and binds a different one.
        buttonConfirm.onClick.AddListener(RecoverSumitClicked);
    }

    void BackClick()
    {
        Singleton<SceneChangeManager>.Instance.BackScene();
    }

    void TabAllClicked()
    {
        // The order is disable the tabs, cover the list and cut it down to the top tip, then
        // switch the type; the matching request callback turns the tabs back on.
        TempDisableTabButtons();
        ShowLoadingPlane();
        SetType(EMBackPackType.EMBACKPACK_NORMAL);
        Singleton<GoogleAnalyticsController>.Instance.LogScreen("Backpack_Screen", GetType().ToString());
    }

    void TabPostClicked()
    {
        TempDisableTabButtons();
        ShowLoadingPlane();
        SetType(EMBackPackType.EMBACKPACK_POSTAL);
        Singleton<GoogleAnalyticsController>.Instance.LogScreen("Backpack_Deliver", GetType().ToString());
    }

    void TabElectronicVolumeClicked()
    {
        TempDisableTabButtons();
        ShowLoadingPlane();
        SetType(EMBackPackType.EMBACKPACK_CASH);
        Singleton<GoogleAnalyticsController>.Instance.LogScreen("Backpack_Ecoupon", GetType().ToString());
    }

    // 回收预处理
    void RecycleSumit(int recycleAmount, List<long> items)
    {
        // The first callback shows the loading indicator when the exchange starts; the second runs
        // with the result and always dismisses it.
        BackpackManager.ExchangeXpt(items, () =>
        {
            TipManager.Instance().ShowLoading(string.Empty);
        }, (bool success, EMErrorCode error) => 
        {
            TipManager.Instance().DismissLoading();
            // On success, a result popup shows the amount and XPT as its currency, and the list
            // reloads with the tabs disabled until that reload's callback.
            if (error == EMErrorCode.SUCCESS)
            {
                BuyAndRecycleSuccessPopUpView view = Singleton<PopupController>.Instance.OpenPopup
                    (PopupController.PopupType.BuyAndRecycleSuccessPopUp) as BuyAndRecycleSuccessPopUpView;
                view.amountText = recycleAmount.ToString();
                view.currency = "XPT";
                TempDisableTabButtons();
                RefreshData();
            }
            // A tip built from the error code is shown whatever the outcome, including SUCCESS.
            TipManager.Instance().showTip(Localizable.GetErrorString(error));
        });
    }

    void bagRecyclePopUpClick(PopupView popup, Button button)
    {
        // Only the popup button named ButtonSubmit starts the exchange; every other button of the
        // popup is ignored here.
        if (button.name == "ButtonSubmit")
        {
            BagRecyclePopUpView view = popup as BagRecyclePopUpView;
            // The amount and ids come from the popup itself, not from this controller's selection
            // state.
            RecycleSumit(view.recycleAmount, view.ids);
        }
    }

    // 选中背包点击回收
    void RecoverSumitClicked()
    {
        if (CanRecycle())
        {
            var bagRecyclePopUpView = Singleton<PopupController>.Instance.OpenPopup
                (PopupController.PopupType.BagRecyclePopUp) as BagRecyclePopUpView;
            // The popup receives BackpackManager's whole list, unchecked items included, and
            // reports back through bagRecyclePopUpClick.
            bagRecyclePopUpView.backpackProduct = BackpackManager.GetBackpacks();
            bagRecyclePopUpView.onButtonClick = bagRecyclePopUpClick;
        }
        else
        {
            // No XPT account bound: the XPoint popup opens instead, and its callbacks update this
            // screen after a bind or an account switch.
            XPointPopupView view = Singleton<PopupController>.Instance.OpenPopup
                (PopupController.PopupType.XPointPopup) as XPointPopupView;
            view.onLoginSuccessCallback = OnXpointBindSuccess;
            view.onSwitchSuccessCallback = OnXPointSwitchAccountSuccessCallback;
        }
    }

    // XPoint绑定成功刷新界面
    void OnXpointBindSuccess()
    {
        // RefreshRecoverButton reads the binding flag again, so the bind panel goes away.
        // ChangeTabButtons then calls ResetConfirmButton because the account is now bound.
        RefreshRecoverButton();
        ChangeTabButtons(EMBackPackType.EMBACKPACK_NORMAL);
    }

    // XPoint切换账户成功刷新界面
    void OnXPointSwitchAccountSuccessCallback()
    {
        // After an account switch the whole backpack scene is loaded again instead of updating
        // this view.
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.BACKPACK_SCENE);
    }

    // 邮寄处理
    void PostalSumitClicked()
    {
        // The postal and cash actions both open the address list scene.
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.ADDRESS_LIST_SCENE);
    }

    // 电子券处理
    void EletronicVolumeSumitClicked()
    {
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.ADDRESS_LIST_SCENE);
    }

    //-------------------------------------------------------------------------
    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // Called by the list view for each index that needs an item; it returns null for indices
        // it cannot fill.
        LogHelper.Info(string.Format("OnGetItemByIndex index={0}", index));
        // Valid indices run from 0 to Count+1. With 3 products, 0 is the top tip, 1 to 3 map to
        // backpackList[0] to [2], and 4 is the bottom tip.
        if (index < 0 || index > backpackList.Count + 1)
        {
            return null;
        }

        LoopListViewItem2 item = null;
        if (index == 0)
        {
            item = listView.NewListViewItem(refreshPrefab.name);
            UpdateRefreshTip(item);
            return item;
        }
        if (index == backpackList.Count + 1)
        {
            item = listView.NewListViewItem(refreshPrefab.name);
            UpdateLoadingTip(item);
            return item;
        }
        int realIndex = index - 1;
        var data = backpackList[realIndex];
        if (data == null)
        {
            return null;
        }
        item = listView.NewListViewItem(itemPrefab.name);
        BackpackItem itemScript = item.GetComponent<BackpackItem>();
         
        // List items are pooled and reused, so the item's flag makes BackpackItem.Init run once
        // per pooled object and not on every bind.
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
            itemScript.Init();
        }
        // realIndex is the data index, one less than the list index, because the top tip takes
        // index 0.
        itemScript.SetItemData(data, realIndex, OnItemDidSelected, OnItemDetailSelected);
        return item;
    }

    void ShowLoadingPlane()
    {
        loadingPlane.SetActive(true);
        // Leaves only index 0, the top tip, in the list while the overlay covers it; later
        // completion handlers set the full count again.
        mLoopListView.SetListItemCount(1, false);
    }
    
    /// <summary>
    /// Bottom tip: None hides it at height 0, WaitRelease and WaitLoad show text at full height,
    /// and Loaded keeps the height but hides the content.
    /// </summary>
    void UpdateLoadingTip(LoopListViewItem2 item)
    {
        if (null == item)
        {
            return;
        }

        RefreshAndLoadMoreItem subComponent = item.GetComponent<RefreshAndLoadMoreItem>();
        if (null == subComponent)
        {
            return;
        }
        if (mLoadingTipStatus == LoadingTipStatus.None)
        {
            subComponent.mRoot.SetActive(false);
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitRelease)
        {
            subComponent.mRoot.SetActive(true);
            subComponent.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("ReleaseToLoadMore");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitLoad)
        {
            subComponent.mRoot.SetActive(true);
            subComponent.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("Loading");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.Loaded)
        {
            subComponent.mRoot.SetActive(false);
            subComponent.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("RefreshSuccess");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                mLoadingTipItemHeight);
        }
    }

    void OnBeginDragLoadMore()
    {
    }

    void OnDragingLoadMore()
    {
        if (mLoopListView.ShownItemCount == 0)
        {
            return;
        }
        // Only None and WaitRelease move during a drag, so a load already running or just finished
        // is not disturbed.
        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease)
        {
            return;
        }
        // The bottom tip at Count+1 exists only while more data is available, so without it this
        // handler does nothing.
        LoopListViewItem2 loadingItem = mLoopListView.GetShownItemByItemIndex(backpackList.Count + 1);
        if (null == loadingItem)
        {
            return;
        }
        LoopListViewItem2 lastItem = mLoopListView.GetShownItemByItemIndex(backpackList.Count);
        if (null == lastItem)
        {
            return;
        }
        // curY is the y of the last product's bottom-left corner in the viewport. With a viewport
        // of 800 and a tip height of 100, a curY of -750 gives 50, still short, while -650 gives
        // 150 and arms WaitRelease.
        float curY = mLoopListView.GetItemCornerPosInViewPort(lastItem, ItemCornerEnum.LeftBottom).y;
        if (curY + mLoopListView.ViewPortSize < mLoadingTipItemHeight)
        {
            // Dragging back under the threshold moves WaitRelease back to None; each guard returns
            // early so the tip is updated only when the state actually changes.
            if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.None;
            UpdateLoadingTip(loadingItem);
        }
        else
        {
            if (mLoadingTipStatus != LoadingTipStatus.None)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.WaitRelease;
            UpdateLoadingTip(loadingItem);
        }
    }

    void OnEndDragLoadMore()
    {
        if (mLoopListView.ShownItemCount == 0)
        {
            return;
        }
        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease)
        {
            return;
        }
        LoopListViewItem2 lastItem = mLoopListView.GetShownItemByItemIndex(backpackList.Count + 1);
        if (null == lastItem)
        {
            return;
        }
        // The list is laid out again around the bottom tip on every drag release, because its
        // height may have changed during the drag.
        mLoopListView.OnItemSizeChanged(lastItem.ItemIndex);
        if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
        {
            return;
        }
        // Only a release while in WaitRelease starts a load: the state becomes WaitLoad, the tip
        // reads Loading, and the next page is requested.
        mLoadingTipStatus = LoadingTipStatus.WaitLoad;
        UpdateLoadingTip(lastItem);
        LoadMoreData();
    }

    /// <summary>
    /// Top tip: like the bottom tip, except that Loaded keeps the content visible and shows
    /// RefreshSuccess until Update collapses it.
    /// </summary>
    void UpdateRefreshTip(LoopListViewItem2 item)
    {
        if (null == item)
        {
            return;
        }

        RefreshAndLoadMoreItem subComponent = item.GetComponent<RefreshAndLoadMoreItem>();
        if (null == subComponent)
        {
            return;
        }
        if (mLoadingTipStatus == LoadingTipStatus.None)
        {
            subComponent.mRoot.SetActive(false);
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitRelease)
        {
            subComponent.mRoot.SetActive(true);
            subComponent.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("ReleaseToRefresh");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitLoad)
        {
            subComponent.mRoot.SetActive(true);
            subComponent.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("Loading");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.Loaded)
        {
            subComponent.mRoot.SetActive(true);
            subComponent.mText.text = I2.Loc.LocalizationManager.GetTermTranslation("RefreshSuccess");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                mLoadingTipItemHeight);
        }
    }

    void OnBeginDragRefresh()
    {
    }

    void OnDragingRefresh()
    {
        if (mLoopListView.ShownItemCount == 0)
        {
            return;
        }
        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease)
        {
            return;
        }
        LoopListViewItem2 firstItem = mLoopListView.GetShownItemByItemIndex(0);
        if (null == firstItem)
        {
            return;
        }
        UnityEngine.UI.ScrollRect scrollRect = mLoopListView.ScrollRect;
        // The content is pulled down further than the tip height; with 100, a content y of -130
        // arms WaitRelease and places the top tip at y 100.
        if (scrollRect.content.localPosition.y < -mLoadingTipItemHeight)
        {
            if (mLoadingTipStatus != LoadingTipStatus.None)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.WaitRelease;
            UpdateRefreshTip(firstItem);
            firstItem.GetComponent<RectTransform>().localPosition = new Vector3(0, mLoadingTipItemHeight, 0);
        }
        else
        {
            // Moving back above the threshold returns to None and puts the top tip back at y 0.
            if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.None;
            UpdateRefreshTip(firstItem);
            firstItem.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
        }
    }

    void OnEndDragRefresh()
    {
        // Unused assets are unloaded and a garbage collection is forced at the end of every pull,
        // before the checks that may return early.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        if (mLoopListView.ShownItemCount == 0)
        {
            return;
        }
        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease)
        {
            return;
        }
        LoopListViewItem2 firstItem = mLoopListView.GetShownItemByItemIndex(0);
        if (null == firstItem)
        {
            return;
        }
        mLoopListView.OnItemSizeChanged(firstItem.ItemIndex);
        if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
        {
            return;
        }
        // Releasing while armed sets WaitLoad, covers the list and reloads from the first page.
        mLoadingTipStatus = LoadingTipStatus.WaitLoad;
        UpdateRefreshTip(firstItem);
        ShowLoadingPlane();
        RefreshData();
    }
    // 加载更多cb
    public void OnDataSourceLoadMoreFinished()
    {
        LogHelper.Info("OnDataSourceLoadMoreFinished");
        if (mLoopListView.ShownItemCount == 0)
        {
            return;
        }
        if (mLoadingTipStatus == LoadingTipStatus.WaitLoad)
        {
            mLoadingTipStatus = LoadingTipStatus.None;
            if (!GetHasMoreData())
            {
                // No more data means no bottom tip, so the count is Count+1; otherwise Count+2
                // keeps the tip at Count+1.
                mLoopListView.SetListItemCount(backpackList.Count + 1, false);
            }
            else
            {
                mLoopListView.SetListItemCount(backpackList.Count + 2, false);
            }
            // Visible items are bound again so reused items pick up the new data.
            mLoopListView.RefreshAllShownItem();
        }
    }
    // 刷新背包列表cb
    public void OnDataSourceRefreshFinished()
    {
        Debug.Log("OnDataSourceRefreshFinished");
        LogHelper.Info("OnDataSourceRefreshFinished");
        if (mLoopListView.ShownItemCount == 0)
        {
            return;
        }
        loadingPlane.SetActive(false);
        if (mLoadingTipStatus == LoadingTipStatus.WaitLoad)
        {
            mLoadingTipStatus = LoadingTipStatus.Loaded;
            // The top tip is fetched before the count changes and then shows RefreshSuccess; the
            // list scrolls back to index 0 with no offset.
            LoopListViewItem2 firstItem = mLoopListView.GetShownItemByItemIndex(0);
            if (!GetHasMoreData())
            {
                mLoopListView.SetListItemCount(backpackList.Count + 1, false);
            }
            else
            {
                mLoopListView.SetListItemCount(backpackList.Count + 2, false);
            }
            UpdateRefreshTip(firstItem);
            mLoopListView.MovePanelToItemIndex(0, 0);
        }
    }

    /// <summary>
    /// Writes the check state into BackpackManager's products and then recomputes the totals and
    /// the confirm button from them.
    /// </summary>
    public void OnItemDidSelected(BackpackProduct product, bool isCheck)
    {
        SetCheck(product.productId, isCheck);
        RefreshSelectedCount();
    }

    public void OnItemDetailSelected(BackpackProduct product)
    {
        // Loading is shown when the request starts. On failure the error text is shown as a tip;
        // on success the popup reads BackpackManager.backpackProductDetail.
        BackpackManager.GetBackpackDetail(product.productId, () =>
        {
            TipManager.Instance().ShowLoading(string.Empty);
        }, (bool success, string errorInfo) =>
        {
            TipManager.Instance().DismissLoading();
            if (!success)
            {
                TipManager.Instance().showTip(errorInfo);
                return;
            }
            ItemDetailsPopUpView view = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ItemDetailsPopUp) as ItemDetailsPopUpView;
            view.backpackProductDetail = BackpackManager.backpackProductDetail;
        });
    }

    /// <summary>
    /// newValue is used only for the log; the item counts are read from this.backpackList.
    /// </summary>
    private void UpdateBackpackList(List<BackpackProduct> newValue)
    {
        this.loadingPlane.SetActive(false);
        LogHelper.Info("BackpackLsit_OnValueChanged Count = " + newValue.Count);

        // The first call builds the list view with the same +1 or +2 rule as the completion
        // handlers.
        if (!this.isLoad)
        {
            if (!this.isLoad)
            {
                this.isLoad = true;
                if (!this.GetHasMoreData())
                {
                    this.mLoopListView.InitListView(this.backpackList.Count + 1, this.OnGetItemByIndex);
                }
                else
                {
                    this.mLoopListView.InitListView(this.backpackList.Count + 2, this.OnGetItemByIndex);
                }
            }
        }
        else if (this.GetPageIndex() > 1)
        {
            this.OnDataSourceLoadMoreFinished();
        }
        else
        {
            this.OnDataSourceRefreshFinished();
        }
    }

    /// <summary>
    /// Clears every confirm listener before binding the current tab's action, so repeated tab
    /// changes never stack handlers.
    /// </summary>
    void ResetConfirmButton(EMBackPackType BackPackType)
    {
        buttonConfirm.onClick.RemoveAllListeners();
        switch (BackPackType)
        {
            case EMBackPackType.EMBACKPACK_NORMAL:
                buttonConfirm.onClick.AddListener(RecoverSumitClicked);
                InformationTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("SelectedPrizesWorth");
                XPTIcon.gameObject.SetActive(true);
                recoverTotal.gameObject.SetActive(true);
                break;
            case EMBackPackType.EMBACKPACK_CASH:
                buttonConfirm.onClick.AddListener(EletronicVolumeSumitClicked);
                InformationTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("E-VoucherWillSendByEmail");
                XPTIcon.gameObject.SetActive(false);
                recoverTotal.gameObject.SetActive(false);
                break;
            case EMBackPackType.EMBACKPACK_POSTAL:
                buttonConfirm.onClick.AddListener(PostalSumitClicked);
                InformationTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("ShippingRequirmentMsg");
                XPTIcon.gameObject.SetActive(false);
                recoverTotal.gameObject.SetActive(false);
                break;
        }
    }
    
    /// <summary>
    /// The selected tab gets the highlight colours and is moved to last sibling so it is drawn on
    /// top of the other tabs.
    /// </summary>
    void ChangeTabButtons(EMBackPackType newValue)
    {
        switch (newValue)
        {
            case EMBackPackType.EMBACKPACK_NORMAL:
                buttonAll.GetComponent<Image>().color = ColorHelper.StringToColor("#A8DAE5");
                buttonAll.transform.GetChild(0).GetComponent<Text>().color = ColorHelper.StringToColor("#030303");
                buttonElectronicVolume.GetComponent<Image>().color = ColorHelper.StringToColor("#012C52");
                buttonElectronicVolume.transform.GetChild(0).GetComponent<Text>().color = ColorHelper.StringToColor("#A8DAE5");
                buttonPostal.GetComponent<Image>().color = ColorHelper.StringToColor("#2D5D87");
                buttonPostal.transform.GetChild(0).GetComponent<Text>().color = ColorHelper.StringToColor("#A8DAE5");
                headerText.text = I2.Loc.LocalizationManager.GetTermTranslation("PleaseSelect");
                buttonAll.GetComponent<RectTransform>().SetAsLastSibling();
                buttonPostal.GetComponent<RectTransform>().SetAsFirstSibling();
                break;
            case EMBackPackType.EMBACKPACK_CASH:
                buttonAll.GetComponent<Image>().color = ColorHelper.StringToColor("#2D5D87");
                buttonAll.transform.GetChild(0).GetComponent<Text>().color = ColorHelper.StringToColor("#A8DAE5");
                buttonElectronicVolume.GetComponent<Image>().color = ColorHelper.StringToColor("#A8DAE5");
                buttonElectronicVolume.transform.GetChild(0).GetComponent<Text>().color = ColorHelper.StringToColor("#030303");
                buttonPostal.GetComponent<Image>().color = ColorHelper.StringToColor("#2D5D87");
                buttonPostal.transform.GetChild(0).GetComponent<Text>().color = ColorHelper.StringToColor("#A8DAE5");
                headerText.text = I2.Loc.LocalizationManager.GetTermTranslation("PleaseSelect");
                buttonElectronicVolume.GetComponent<RectTransform>().SetAsLastSibling();
                break;
            case EMBackPackType.EMBACKPACK_POSTAL:
                buttonAll.GetComponent<Image>().color = ColorHelper.StringToColor("#2D5D87");
                buttonAll.transform.GetChild(0).GetComponent<Text>().color = ColorHelper.StringToColor("#A8DAE5");
                buttonElectronicVolume.GetComponent<Image>().color = ColorHelper.StringToColor("#012C52");
                buttonElectronicVolume.transform.GetChild(0).GetComponent<Text>().color = ColorHelper.StringToColor("#A8DAE5");
                buttonPostal.GetComponent<Image>().color = ColorHelper.StringToColor("#A8DAE5");
                buttonPostal.transform.GetChild(0).GetComponent<Text>().color = ColorHelper.StringToColor("#030303");
                headerText.text = I2.Loc.LocalizationManager.GetTermTranslation("PleaseSelect");
                buttonPostal.GetComponent<RectTransform>().SetAsLastSibling();
                buttonAll.GetComponent<RectTransform>().SetAsFirstSibling();
                break;
        }

        // On the normal tab the confirm button is rebound only when an account is bound; otherwise
        // the Bind listener from RefreshRecoverButton stays.
        if (newValue == EMBackPackType.EMBACKPACK_NORMAL)
        {
            if (UserManager.GetUser().isXptBinded)
            {
                ResetConfirmButton(newValue);
            }
        }
        else
        {
            ResetConfirmButton(newValue);
        }
    }
    
    /// <summary>
    /// true is used when a request starts, false when it ends. The end always leaves the state
    /// Loaded, for example after a load-more that OnDataSourceLoadMoreFinished had just reset to
    /// None.
    /// </summary>
    private void ChangeLoadingStatus(bool newValue)
    {
        if (newValue)
        {
            mLoadingTipStatus = LoadingTipStatus.WaitLoad;
            loadingPlane.SetActive(true);
        }
        else
        {
            mLoadingTipStatus = LoadingTipStatus.Loaded;
            // Only when the overlay is still visible is it hidden here and the count set to
            // Count+1, without a bottom tip.
            if (loadingPlane.activeSelf)
            {
                loadingPlane.SetActive(false);
                mLoopListView.SetListItemCount(backpackList.Count + 1, false);
            }
        }
    }

    public void Init()
    {
        Debug.Log("Init");
        TempDisableTabButtons();
        RefreshData();
    }

    public void SetType(EMBackPackType backPackType)
    {
        // Selecting the current type again does nothing and does not start a request.
        if (type == backPackType) {
            return;
        }
        
        packNumber.text = 0.ToString();
        selectedNum = 0;
        // This runs while type still holds the old tab; ChangeTabButtons then sets the new tab's
        // look and confirm action.
        RefreshRecoverButton();
        type = backPackType;
        ChangeTabButtons(type);

        recoverTotal.text = 0.ToString();
        // BackpackManager is given the type as well as receiving it in RefreshData.
        BackpackManager.backPackType = backPackType;
        RefreshData();
    }

    public int GetPageIndex()
    {
        return BackpackManager.pageIndex;
    }

    public int GetPageSize()
    {
        return BackpackManager.pageSize;
    }

    public bool GetHasMoreData()
    {
        return BackpackManager.hasMoreData;
    }

    public void RefreshData()
    {
        // Clearing in place and calling UpdateBackpackList sizes the list down (or initialises it
        // on the first call) before the request goes out.
        if (backpackList != null)
        {
            backpackList.Clear();
            UpdateBackpackList(backpackList);
        }
        // The first callback runs when the request starts and sets WaitLoad with the overlay; the
        // second receives the result.
        BackpackManager.RefreshDatas(type, () =>
        {
            ChangeLoadingStatus(true);
        }, (bool success, string error) =>
        {
            if (success)
            {
                SetData();
            }
            else if (!string.IsNullOrEmpty(error))
            {
                this.backpackList = BackpackManager.GetBackpacks();
                this.UpdateBackpackList(this.backpackList);
                
                TipManager.Instance().showTip(error);
                EnableTabButtons();
            }
            // The counts and the loading status are updated for every outcome, and
            // ChangeLoadingStatus(false) runs last, so the state always ends as Loaded.
            RefreshTotalCount();
            RefreshSelectedCount();
            ChangeLoadingStatus(false);
        });
    }

    /// <summary>
    /// Same flow as RefreshData, but a failed load-more leaves backpackList unchanged.
    /// </summary>
    public void LoadMoreData()
    {
        BackpackManager.LoadMoreDatas(type, () =>
        {
            ChangeLoadingStatus(true);
        }, (bool success, string error) =>
        {
            if (success)
            {
                SetData();
            }
            else if (!string.IsNullOrEmpty(error))
            {
                TipManager.Instance().showTip(error);
                EnableTabButtons();
            }
            RefreshTotalCount();
            RefreshSelectedCount();
            ChangeLoadingStatus(false);
        });
    }

    public void SetCheck(long id, bool ischeck)
    {
        // Linear search by productId that stops at the first match; if no product matches, nothing
        // changes but the call is still logged.
        foreach (var item in BackpackManager.GetBackpacks())
        {
            if (item.productId == id)
            {
                item.isCheck = ischeck;
                break;
            }
        }
        LogHelper.Info(string.Format("SetCheck id={0} ischeck={1}", id, ischeck));
    }

    public void RefreshTotalCount()
    {
        packNumber.text = BackpackManager.total.ToString();
    }

    /// <summary>
    /// Two checked items with recyclePrice 30 and 20 give selectedNum 2 and, on the normal tab, a
    /// recoverTotal of 50; other tabs leave recoverTotal as SetType set it.
    /// </summary>
    public void RefreshSelectedCount()
    {
        int count = 0;
        int totalPrice = 0;
        foreach (var item in BackpackManager.GetBackpacks())
        {
            if (item.isCheck)
            {
                count++;
                totalPrice += item.recyclePrice;
            }
        }
        if (type == EMBackPackType.EMBACKPACK_NORMAL)
        {
            recoverTotal.text = totalPrice.ToString();
        }
        selectedNum = count;
        RefreshRecoverButton();
        LogHelper.Info(string.Format("RefreshSelectedCount {0}", selectedNum.ToString()));
    }

    /// <summary>
    /// userInfoRefresh is false while the request runs and true when it ends, whatever the outcome.
    /// </summary>
    public void RefreshUserInfo()
    {

        UserManager.GetUserInfo(() =>
        {
            ChangeLoadingStatus(true);
            userInfoRefresh = false;
            RefreshRecoverButton();
        }, (bool success, string error) =>
        {
            ChangeLoadingStatus(false);
            userInfoRefresh = true;
            RefreshRecoverButton();
        });
    }

    public bool CanRecycle()
    {
        // Recycling depends only on whether the current user has an XPT account bound.
        return UserManager.GetUser().isXptBinded;
    }

    void SetData()
    {
        // The new list holds the same product objects as BackpackManager, so stamping the type
        // here also changes the manager's items.
        List<BackpackProduct> backpackProducts = new List<BackpackProduct>();
        foreach (var item in BackpackManager.GetBackpacks())
        {
            item.type = type;
            backpackProducts.Add(item);
        }
        this.backpackList = backpackProducts;
        UpdateBackpackList(backpackList);

        // Tabs are turned back on only after the list has been rebuilt and the completion handler
        // has run.
        EnableTabButtons();
    }

    //ButtonNavigation
    public void OnButtonClick(Button button)
    {
        // Dispatches on the GameObject name of the clicked button; names not listed are ignored.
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

    //TabHome
    private void TabHomeClick()
    {
        Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
    }

    //BagButton
    private void BagButtonClick()
    {
        // The bag button reloads this screen's list from the first page instead of changing scene.
        RefreshData();
    }

    //BookmarkButton
    private void BookmarkButtonClick()
    {
        // The bookmark and recharge scenes open only when the token check succeeds; on failure
        // nothing happens here.
        TokenManager.CheckToken(null, (bool success, string msg) =>
        {
            if (success)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.BOOKMARK_SCENE);
            }
        }, null, string.Empty);
    }

    //ChargeButton
    private void IAPButtonClick()
    {
        TokenManager.CheckToken(null, (bool success, string msg) =>
        {
            if (success)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.RECHARGE_SCENE);
            }
        }, null, string.Empty);
    }

    //SettingButton
    private void SettingButtonClick()
    {
        // Unlike the other checks, this one passes SETTINGTYPE, and a failed check opens the
        // settings scene instead of the user info scene.
        TokenManager.CheckToken(null, (bool success, string msg) =>
        {
            if (success)
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.USER_INFO_SCENE);
            }
            else
            {
                Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.SETTING_SCENE);
            }
        }, null, "SETTINGTYPE");
    }
}
