/*
 * Lists bookmarked products in rows of mItemCountPerRow. Index 0 of the list is a pull-to-refresh
 * tip, and while BookmarkManager reports more data, index rowCount + 1 is a load-more tip.
 * RefreshData shrinks the list to the single tip row, then either uses cached data or asks
 * BookmarkManager to refresh. On first use UpdateContent sizes the list; after that it hands off
 * to the refresh-finished or load-more-finished handler, chosen by page index and cache flag.
 * Pulling past the tip height arms a refresh that fires on release, and releasing on the bottom
 * tip fetches the next page. The scroll offset is saved on destroy and restored after the next
 * refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using System;
public class BookmarkProductViewController : ProductViewController
{
    public UserBookmarkedProductViewController userBookmarkedProductViewController;

    protected override void Awake()
    {
        // Awake replaces the base setup with a fresh init param and calls RefreshData directly, so
        // the list is filled before Start attaches the drag handlers.
        loopListViewInitParam = new LoopListViewInitParam();
        RefreshData();
    }

    protected override void Start()
    {
        mLoopListView.mOnBeginDragLoadMoreAction = OnBeginDragLoadMore;
        mLoopListView.mOnDragingLoadMoreAction = OnDragingLoadMore;
        mLoopListView.mOnEndDragLoadMoreAction = OnEndDragLoadMore;

        mLoopListView.mOnBeginDragRefreshAction = OnBeginDragRefresh;
        mLoopListView.mOnDragingRefreshAction = OnDragingRefresh;
        mLoopListView.mOnEndDragRefreshAction = OnEndDragRefresh;
    }

    protected override void OnDestroy()
    {
        // Saved so that OnDataSourceRefreshFinished can scroll back to this position the next time
        // the list is built.
        BookmarkManager.defaultOffsetY = mLoopListView.GetPanelPosition().y;
    }

    protected override void UpdateContent()
    {
        if (!isInit)
        {
            isInit = true;
            if (!BookmarkManager.hasMoreData)
            {
                // One extra item for the top refresh tip, plus one more for the bottom load-more
                // tip while more pages exist. For example, 7 products at 3 per row give 3 rows, so
                // the count is 4 or 5.
                mLoopListView.InitListView(GetRowCount() + 1, OnGetItemByIndex, loopListViewInitParam);
            }
            else
            {
                mLoopListView.InitListView(GetRowCount() + 2, OnGetItemByIndex, loopListViewInitParam);
            }
            
        }
        else
        {
            // A first page or a cache load is treated as a full refresh. Any later page is treated
            // as an appended page.
            if (BookmarkManager.pageIndex <= 1 || BookmarkManager.loadCache)
            {
                OnDataSourceRefreshFinished();
            }
            else
            {
                OnDataSourceLoadMoreFinished();
            }
        }
    }

    protected override int GetRowCount()
    {
        // Rounds up. For example, 7 products at 3 per row give 2 remainder 1, so 3 rows. No
        // products give 0 rows.
        int rowCount = BookmarkManager.GetProduct().Count / mItemCountPerRow;
        int remain = BookmarkManager.GetProduct().Count % mItemCountPerRow;
        if (remain > 0)
        {
            rowCount++;
        }
        return rowCount;
    }

    public override void RefreshData(string param = null)
    {
        if(string.IsNullOrEmpty(param))
        {
            // With no explicit query, BookmarkManager's default bookmark parameters are used.
            param = BookmarkManager.GetBookmarkProductParams();
        }
        
        if (isInit == false)
        {
            isInit = true;
            // While loading, only the refresh tip row exists, so no product row reads stale data.
            mLoopListView.InitListView(1, OnGetItemByIndex, loopListViewInitParam);
        }
        else
        {
            mLoopListView.SetListItemCount(1, false);
        }

        if(BookmarkManager.loadCache)
        {
            // The cache path skips the request and the loading indicator and goes straight to
            // UpdateContent.
            UpdateContent();
        }
        else
        {
            BookmarkManager.RefreshDatas(() =>
            {
                loadingGO.SetActive(true);
            }, (success, error) =>
            {
                if (success)
                {
                    UpdateContent();
                }
                else
                {
                    if (!string.IsNullOrEmpty(error))
                        TipManager.Instance().showTip(error);
                }
                loadingGO.SetActive(false);
            }, param);
        }
    }

    protected override LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0)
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
        else if(index == GetRowCount() + 1)
        {
            item = listView.NewListViewItem("ReFreshAndLoadMoreItem");
            UpdateLoadingTip(item);
            return item;
        }
        item = listView.NewListViewItem("ProductItem");
        ProductListItem itemScript = item.GetComponent<ProductListItem>();
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
            itemScript.Init();
        }

        for (int j = 0; j < mItemCountPerRow; ++j)
        {
            // Row indices are shifted by one because row 0 is the tip. With 3 per row, index 1
            // shows products 0 to 2 and index 2 shows 3 to 5.
            int productIndex = index * mItemCountPerRow + j - mItemCountPerRow;
            // Cells past the end of a partial last row, and null entries, are hidden rather than
            // removed, so every row keeps mItemCountPerRow slots.
            if (productIndex >= BookmarkManager.GetProduct().Count)
            {
                itemScript.mItemList[j].gameObject.SetActive(false);
                continue;
            }
            Product data = BookmarkManager.GetProduct()[productIndex];
            if (data == null)
            {
                itemScript.mItemList[j].gameObject.SetActive(false);
                continue;
            }
            itemScript.mItemList[j].gameObject.SetActive(true);
            itemScript.mItemList[j].product = BookmarkManager.GetProduct()[productIndex];
        }
        return item;
    }

    protected override void OnEndDragLoadMore()
    {
        if (mLoopListView.ShownItemCount == 0)
        {
            return;
        }
        // Releasing only counts from the idle or armed state. A load already running is left
        // alone.
        if ((mLoadingTipStatus != LoadingTipStatus.None)
          && (mLoadingTipStatus != LoadingTipStatus.WaitRelease))
        {
            return;
        }
        LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(GetRowCount() + 1);
        if (item == null)
        {
            return;
        }
        // Asks the list to re-measure the tip item before its text changes.
        mLoopListView.OnItemSizeChanged(item.ItemIndex);

        if (mLoadingTipStatus == LoadingTipStatus.WaitRelease)
        {
            mLoadingTipStatus = LoadingTipStatus.WaitLoad;
            UpdateLoadingTip(item);
            // On success, UpdateContent uses pageIndex and loadCache to choose the finished
            // handler. On failure the tip returns to None so another pull can retry.
            BookmarkManager.LoadMoreDatas(null, (success, error) =>
            {
                if (success)
                    UpdateContent();
                else
                {
                    mLoadingTipStatus = LoadingTipStatus.None;
                    UpdateLoadingTip(item);
                    if (!string.IsNullOrEmpty(error))
                        TipManager.Instance().showTip(error);
                }
            }, BookmarkManager.GetBookmarkProductParams());
        }
    }


    protected override void OnEndDragRefresh()
    {
        // Only a pull that crossed the threshold, which set WaitRelease in OnDragingRefresh,
        // triggers a refresh on release.
        if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
        {
            return;
        }
        mLoadingTipStatus = LoadingTipStatus.None;

        RefreshData();

        DisableAllOutline();
    }

    public override void OnDataSourceLoadMoreFinished()
    {
        if (mLoopListView.ShownItemCount == 0)
        {
            loadingGO.SetActive(false);
            return;
        }
        
        // Finishes only a load started from the bottom tip. The item count is recalculated so the
        // bottom tip disappears once no more pages exist.
        if (mLoadingTipStatus == LoadingTipStatus.WaitLoad)
        {
            mLoadingTipStatus = LoadingTipStatus.None;
            if (!BookmarkManager.hasMoreData)
            {
                mLoopListView.SetListItemCount(GetRowCount() + 1, false);
            }
            else
            {
                mLoopListView.SetListItemCount(GetRowCount() + 2, false);
            }
 
            mLoopListView.RefreshAllShownItem();
        }
    }

    protected override void OnDragingRefresh()
    {
        if (mLoopListView.ShownItemCount == 0)
        {
            return;
        }
        if ((mLoadingTipStatus != LoadingTipStatus.None)
          && (mLoadingTipStatus != LoadingTipStatus.WaitRelease))
        {
            return;
        }
        LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(0);
        if (item == null)
        {
            return;
        }
        var drapableRectTrans = mLoopListView.ScrollRect;

        // Content pulled down past the tip height arms WaitRelease and moves the tip up by its
        // height. Moving back above the threshold disarms it and returns the tip to zero.
        if (drapableRectTrans.content.localPosition.y < -mLoadingTipItemHeight)
        {
            if (mLoadingTipStatus != LoadingTipStatus.None)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.WaitRelease;
            UpdateRefreshTip(item);
            item.GetComponent<RectTransform>().localPosition = new Vector3(0, mLoadingTipItemHeight, 0);
        }
        else
        {
            if (mLoadingTipStatus != LoadingTipStatus.WaitRelease)
            {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.None;
            UpdateRefreshTip(item);
            item.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
        }
    }


    public override void OnDataSourceRefreshFinished()
    {
        if (mLoopListView.ShownItemCount == 0)
        {
            loadingGO.SetActive(false);
            return;
        }
        // Clears any armed or loading state before the list is resized.
        mLoadingTipStatus = LoadingTipStatus.None;
        LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(0);

        if(!BookmarkManager.hasMoreData)
        {
            mLoopListView.SetListItemCount(GetRowCount() + 1, false);
        }
        else
        {
            mLoopListView.SetListItemCount(GetRowCount() + 2, false);
        }
        UpdateRefreshTip(item);
        loadingGO.SetActive(false);

        // The saved offset is used once: it is read and then cleared, so only the first refresh
        // after returning restores it. Zero or a negative value scrolls to the top item instead.
        float defaultOffsetY = BookmarkManager.defaultOffsetY;
        BookmarkManager.defaultOffsetY = 0;
        if (defaultOffsetY > 0)
        {
            mLoopListView.MovePanelToPosition(new Vector3(0, defaultOffsetY));
        }
        else
        {
            mLoopListView.MovePanelToItemIndex(0, 0);
        }
    }

    public void DisableAllOutline() {
        // Forwards to the user bookmark view so both lists can be reset together after a refresh.
        userBookmarkedProductViewController.DisableAllOutline();
    }
}
