/*
 * Drives a two-column product grid inside a SuperScrollView LoopListView2. List index 0 is a
 * pull-down-to-refresh tip and the index after the last product row is a pull-up-to-load-more tip.
 * Data comes from the static ProductManager: RefreshData or the category broadcast reloads the
 * list, and releasing an upward drag past the tip height requests the next page. Both results flow
 * through UpdateContent, which picks an initialise, load-more or refresh path. One
 * mLoadingTipStatus value is shared by both tips, and the vertical scroll offset is kept in
 * ProductManager.defaultOffsetY across destruction so the next refresh can restore it.
 */
using System;
using I2.Loc;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class ProductViewController : MonoBehaviour {
    public LoopListView2 mLoopListView;
    public GameObject loadingGO;
    /// <summary>
    /// Row r (counting from 1, after the refresh tip) shows products (r-1)*2 and (r-1)*2+1.
    /// </summary>
    protected const int mItemCountPerRow = 2;

    /// <summary>
    /// Set by whichever of UpdateContent or RefreshData runs first; after that both only resize the
    /// list instead of calling InitListView again.
    /// </summary>
    protected bool isInit;

    /// <summary>
    /// Shared by the refresh tip at index 0 and the load-more tip at index rowCount+1, so only one
    /// gesture can be in progress at a time.
    /// </summary>
    protected LoadingTipStatus mLoadingTipStatus;
    /// <summary>
    /// Seconds the Loaded state is kept; UpdateTipStatus counts it down each frame.
    /// </summary>
    protected float mDataLoadedTipShowLeftTime;
    /// <summary>
    /// Used both as the visible height of a tip item and as the drag distance that arms a refresh
    /// or a load-more.
    /// </summary>
    protected float mLoadingTipItemHeight = 100;
    protected LoopListViewInitParam loopListViewInitParam;

    protected virtual void Awake() {
        // Built in Awake so it exists before any InitListView call, including one made from a
        // category broadcast before Start.
        loopListViewInitParam                    = new LoopListViewInitParam();
        loopListViewInitParam.mDistanceForRecycle0 = 535;
        loopListViewInitParam.mDistanceForNew0     = 435;
        loopListViewInitParam.mDistanceForRecycle1 = 535;
        loopListViewInitParam.mDistanceForNew1     = 435;
        
        
        // Removed again in OnDestroy; the event is static, so without that it would keep calling
        // into a destroyed controller.
        SimpleBroadcastEvent.eventOnCategoryUpdate += OnCategoryUpdate;
    }

    protected virtual void Start() {
        Debug.Log("IN START");
        mLoopListView.mOnBeginDragLoadMoreAction  = OnBeginDragLoadMore;
        mLoopListView.mOnDragingLoadMoreAction    = OnDragingLoadMore;
        mLoopListView.mOnEndDragLoadMoreAction    = OnEndDragLoadMore;
        mLoopListView.mOnBeginDragRefreshAction   = OnBeginDragRefresh;
        mLoopListView.mOnDragingRefreshAction     = OnDragingRefresh;
        mLoopListView.mOnEndDragRefreshAction     = OnEndDragRefresh;
    }

    protected void Update() {
        UpdateTipStatus();
    }

    protected virtual void OnDestroy() {
        SimpleBroadcastEvent.eventOnCategoryUpdate -= OnCategoryUpdate;
        // Stored so OnDataSourceRefreshFinished can scroll back to this position the next time the
        // list is filled.
        ProductManager.defaultOffsetY              =  mLoopListView.GetPanelPosition().y;
    }

    void OnCategoryUpdate() {
        RefreshData();
    }

    /// <summary>
    /// Example: 5 products with more pages gives 3 rows + 2 = 5 list items, index 0 the refresh tip
    /// and index 4 the load-more tip.
    /// </summary>
    protected virtual void UpdateContent() {
        if (!isInit) {
            isInit = true;

            if (!ProductManager.hasMoreData) {
                mLoopListView.InitListView(GetRowCount() + 1, OnGetItemByIndex, loopListViewInitParam);    
            } else {
                mLoopListView.InitListView(GetRowCount() + 2, OnGetItemByIndex, loopListViewInitParam);
            }
            
        } else if (ProductManager.pageIndex > 1 && !ProductManager.loadCache) {
            OnDataSourceLoadMoreFinished();
        } else {
            OnDataSourceRefreshFinished();
        }
    }

    protected virtual int GetRowCount() {
        // Ceiling division: 5 products give 5/2 = 2 rows, and the remainder 1 adds a third,
        // half-filled row.
        int rowCount = ProductManager.GetProduct().Count / mItemCountPerRow;
        if (ProductManager.GetProduct().Count % mItemCountPerRow > 0) {
            rowCount++;
        }

        return rowCount;
    }

    protected void UpdateTipStatus() {
        if (mLoadingTipStatus == LoadingTipStatus.Loaded) {
            mDataLoadedTipShowLeftTime -= Time.deltaTime;
            if (mDataLoadedTipShowLeftTime <= 0) {
                mLoadingTipStatus        = LoadingTipStatus.None;
                // Another state set here is ignored; when the countdown ends the refresh tip is
                // reset only if item 0 is on screen.
                LoopListViewItem2 curItem = mLoopListView.GetShownItemByItemIndex(0);
                if (curItem == null) {
                    return;
                }

                UpdateRefreshTip(curItem);
                // Moves the tip up by its own height, then OnItemSizeChanged(0) makes the list
                // re-lay out from item 0.
                curItem.CachedRectTransform.localPosition = new Vector3(0, -mLoadingTipItemHeight, 0);
                mLoopListView.OnItemSizeChanged(0);
            }
        }
    }

    public virtual void RefreshData(string param = null) {
        if (!isInit) {
            isInit = true;

            // The list holds only the refresh tip while data loads, so rows from the previous
            // result are not shown.
            mLoopListView.InitListView(1, OnGetItemByIndex, loopListViewInitParam);

        } else {
            mLoopListView.SetListItemCount(1, false);
        }

        if (ProductManager.loadCache) {

            UpdateContent();
        } else {
            // The first callback shows loadingGO when the request starts; the second hides it on
            // both outcomes and shows a tip only for a non-empty error.
            ProductManager.RefreshDatas(() => { loadingGO.SetActive(true); }, (success, error) => {
                                                                                  if (success) {
                                                                                      UpdateContent();
                                                                                  } else if (!string.IsNullOrEmpty(error)) {
                                                                                      TipManager.Instance().showTip(error);
                                                                                  }

                                                                                  loadingGO.SetActive(false);
                                                                              },
                                        ProductManager.GetSearchProductParams());
        }
    }

    /// <summary>
    /// Index 0 and index rowCount+1 return tip items; every other index is a product row filled
    /// from ProductManager.
    /// </summary>
    protected virtual LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index) {
        if (index < 0) {
            return null;
        }

        LoopListViewItem2 item = null;
        if (index == 0) {
            item = listView.NewListViewItem("ReFreshAndLoadMoreItem");

         
            UpdateRefreshTip(item);
            return item;
        }

        // This index is only inside the list count when hasMoreData was true at the last resize;
        // otherwise the list stops at the last product row.
        if (index == GetRowCount() + 1) {
            item = listView.NewListViewItem("ReFreshAndLoadMoreItem");
            UpdateLoadingTip(item);
            return item;
        }

        item                 = listView.NewListViewItem("ProductItem");
        ProductListItem itemScript = item.GetComponent<ProductListItem>();

        // Pooled items are reused, so Init runs once per item object rather than once per shown
        // row.
        if (item.IsInitHandlerCalled == false) {
            item.IsInitHandlerCalled = true;
            itemScript.Init();
        }

        for (int i = 0; i < mItemCountPerRow; ++i) {
            // Example: row 3 gives itemIndex 3*2+0-2 = 4 and 5; with 5 products slot 1 is past the
            // end and is hidden.
            int  itemIndex = (index * mItemCountPerRow) + i - mItemCountPerRow;


            if (itemIndex >= ProductManager.GetProduct().Count) {
                itemScript.mItemList[i].gameObject.SetActive(false);
            } else {
                Product info = ProductManager.GetProduct()[(itemIndex)];
                // Null entries hide their slot the same way an index past the end does.
                if (info != null) {
                    itemScript.mItemList[i].gameObject.SetActive(true);
                    itemScript.mItemList[i].product = ProductManager.GetProduct()[(itemIndex)];
                } else {
                    itemScript.mItemList[i].gameObject.SetActive(false);
                }
            }
        }

        return item;
    }

    protected virtual void UpdateLoadingTip(LoopListViewItem2 item) {
        if (item == null) {
            return;
        }

        RefreshAndLoadMoreItem itemScript = item.GetComponent<RefreshAndLoadMoreItem>();
        if (itemScript == null) {
            return;
        }

        // Only the horizontal pivot is centred; the vertical pivot is kept.
        Vector2 tmpPivot = item.GetComponent<RectTransform>().pivot;
        tmpPivot.x                       = 0.5f;
        item.GetComponent<RectTransform>().pivot = tmpPivot;
        // None collapses the tip to zero height so it takes no space in the list.
        if (mLoadingTipStatus == LoadingTipStatus.None) {
            itemScript.mRoot.SetActive(false);
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        } else if (mLoadingTipStatus == LoadingTipStatus.WaitRelease) {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = LocalizationManager.GetTermTranslation("ReleaseToLoadMore");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        } else if (mLoadingTipStatus == LoadingTipStatus.WaitLoad) {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = LocalizationManager.GetTermTranslation("Loading");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.Loaded) {
            itemScript.mRoot.SetActive(false);
            itemScript.mText.text = LocalizationManager.GetTermTranslation("RefreshSuccess");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
    }

    protected void OnBeginDragLoadMore() {
    }

    protected virtual void OnDragingLoadMore() {
        // Only None and WaitRelease may be changed by dragging; WaitLoad means a request is in
        // flight.
        if (mLoopListView.ShownItemCount == 0) {
            return;
        }

        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
            return;
        }

        LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(GetRowCount() + 1);
        if (item == null) {
            return;
        }


        // Both the last product row and the tip after it must be on screen for the pull distance
        // to be measured.
        LoopListViewItem2 curItem = mLoopListView.GetShownItemByItemIndex(GetRowCount());
        if (curItem == null) {
            return;
        }

        float loadingItemTop = mLoopListView.GetItemCornerPosInViewPort(curItem, ItemCornerEnum.LeftBottom).y;

        // Arms once the last row's bottom-left y plus the viewport height reaches the tip height;
        // example: viewport 800 and corner y -650 give 150 >= 100, so WaitRelease.
        if (loadingItemTop + mLoopListView.ViewPortSize >= mLoadingTipItemHeight) {
            if (mLoadingTipStatus != LoadingTipStatus.None) {
                return;
            }

            mLoadingTipStatus = LoadingTipStatus.WaitRelease;
            UpdateLoadingTip(item);
        } else {
            if (mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
                return;
            }

            mLoadingTipStatus = LoadingTipStatus.None;
            UpdateLoadingTip(item);
        }
    }

    protected virtual void OnEndDragLoadMore() {
        if (mLoopListView.ShownItemCount == 0) {
            return;
        }

        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
            return;
        }

        LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(GetRowCount() + 1);
        if (item == null) {
            return;
        }

        // The list re-lays out the tip even when no load starts, so a height change made during
        // the drag takes effect.
        mLoopListView.OnItemSizeChanged(item.ItemIndex);
        if (mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
            return;
        }

        // WaitLoad blocks further drag handling and is the state OnDataSourceLoadMoreFinished
        // checks before growing the list.
        mLoadingTipStatus = LoadingTipStatus.WaitLoad;
        UpdateLoadingTip(item);

        ProductManager.LoadMoreDatas(null, (success, error) => {
                                               if (success) {
                                                   UpdateContent();
                                               } else {
                                                   // A failed load returns the tip to None and
                                                   // collapses it, so the user can pull again.
                                                   mLoadingTipStatus = LoadingTipStatus.None;
                                                   UpdateLoadingTip(item);
                                                   if (!string.IsNullOrEmpty(error)) {
                                                       TipManager.Instance().showTip(error);
                                                   }
                                               }
                                           },
                                     ProductManager.GetSearchProductParams());
    }

    /// <summary>
    /// Only None and WaitRelease change the tip; for other states only the pivot is reset.
    /// </summary>
    protected virtual void UpdateRefreshTip(LoopListViewItem2 item) {
        if (item == null) {
            return;
        }

        RefreshAndLoadMoreItem itemScript = item.GetComponent<RefreshAndLoadMoreItem>();
        if (itemScript == null) {
            return;
        }

        Vector2 tmpPivot = item.GetComponent<RectTransform>().pivot;
        tmpPivot.x                       = 0.5f;
        item.GetComponent<RectTransform>().pivot = tmpPivot;
        if (mLoadingTipStatus == LoadingTipStatus.None) {
            itemScript.mRoot.SetActive(false);
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        } else if (mLoadingTipStatus == LoadingTipStatus.WaitRelease) {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = LocalizationManager.GetTermTranslation("ReleaseToRefresh");
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
    }

    protected void OnBeginDragRefresh() {
    }

    protected virtual void OnDragingRefresh() {
        if (mLoopListView.ShownItemCount == 0) {
            return;
        }

        if (mLoadingTipStatus != LoadingTipStatus.None &&
            mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
            return;
        }

        LoopListViewItem2 curItem = mLoopListView.GetShownItemByItemIndex(0);
        if (curItem == null) {
            return;
        }

        ScrollRect scroll = mLoopListView.ScrollRect;
        // The content is pulled down by more than the tip height; example: y -130 < -100 arms the
        // refresh.
        if (scroll.content.localPosition.y < -mLoadingTipItemHeight) {
            if (mLoadingTipStatus != LoadingTipStatus.None) {
                return;
            }

            mLoadingTipStatus = LoadingTipStatus.WaitRelease;
            UpdateRefreshTip(curItem);

            curItem.GetComponent<RectTransform>().localPosition = new Vector3(0, 700, 0); // 隐藏刷新窗口

        } else {
            if (mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
                return;
            }

            mLoadingTipStatus = LoadingTipStatus.None;
            UpdateRefreshTip(curItem);

            curItem.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0); // 复原刷新窗口

        }
    }

    protected virtual void OnEndDragRefresh() {
        // Releasing without having armed the refresh does nothing.
        if (mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
            return;
        }

        mLoadingTipStatus = LoadingTipStatus.None;
        // The reload goes through the category broadcast instead of calling RefreshData directly.
        SimpleBroadcastEvent.CategoryUpdated();
    }

    public virtual void OnDataSourceLoadMoreFinished() {
        if (mLoopListView.ShownItemCount == 0) {
            loadingGO.SetActive(false);
            return;
        }

        // Only a load started by OnEndDragLoadMore leaves WaitLoad set; otherwise the list is not
        // resized here.
        if (mLoadingTipStatus == LoadingTipStatus.WaitLoad) {
            mLoadingTipStatus = LoadingTipStatus.None;

            if (!ProductManager.hasMoreData) {
                mLoopListView.SetListItemCount(GetRowCount() + 1, false);
            } else {
                mLoopListView.SetListItemCount(GetRowCount() + 2, false);
            }
            
            // Redraws visible rows so a row that was half-filled before the new page shows its
            // second product.
            mLoopListView.RefreshAllShownItem();
        }
    }

    public virtual void OnDataSourceRefreshFinished() {
        if (mLoopListView.ShownItemCount == 0) {
            loadingGO.SetActive(false);
            return;
        }

        mLoadingTipStatus = LoadingTipStatus.None;
        // Taken before the resize so the refresh tip can be reset to the None layout afterwards.
        LoopListViewItem2 firstItem = mLoopListView.GetShownItemByItemIndex(0);

        if (!ProductManager.hasMoreData) {
            mLoopListView.SetListItemCount(GetRowCount() + 1, false);
        } else {
            mLoopListView.SetListItemCount(GetRowCount() + 2, false);
        }

       

        UpdateRefreshTip(firstItem);
        loadingGO.SetActive(false);

        // The saved offset is used once and cleared, so later refreshes start from the top.
        float offsetY = ProductManager.defaultOffsetY;
        ProductManager.defaultOffsetY = 0;
        
        
        // Zero or a negative offset means nothing was saved, so the list jumps to item 0.
        if (offsetY > 0) {
            mLoopListView.MovePanelToPosition(new Vector3(0f, offsetY));
        } else {
            mLoopListView.MovePanelToItemIndex(0, 0);    
        }
        
    }
}
