/*
 * Drives a pull-to-refresh, pull-to-load-more list of records on a LoopListView2. View indices are
 * offset by one: index 0 is the refresh tip, 1 to Count are records, and Count+1 is a load-more
 * tip that exists only while RecodeManager reports more data. A single mLoadingTipStatus goes from
 * None to WaitRelease when a drag passes the threshold, then to WaitLoad on release, which starts
 * a refresh or load-more request. Successful responses reach SetData, and RefreshRecodeList then
 * initializes the view once or finishes the pending refresh or load-more. A finished refresh shows
 * Loaded for 0.7 seconds before returning to None.
 */
using I2.Loc;
using SuperScrollView;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SuperScrollView {
    /// <summary>
    /// Component on the tip prefab. mRoot shows or hides the tip, and mText holds its message.
    /// </summary>
    public class RefreshAndLoadMoreItem : MonoBehaviour {
        public GameObject mRoot;
        public Text mText;
    }

}

public class RecordViewController : BaseViewController {
    /// <summary>
    /// SetData replaces this list, and a refresh clears it. Record i sits at view index i+1.
    /// </summary>
    public List<Recode> recodeList = new List<Recode>();
	public GameObject 			loadingPlane;
	public RectTransform rtContent;
    public LoopListView2 mLoopListView;
    public Button backBtn;
    public LoopListViewItem2 itemPrefab;
    public bool isRefresh;
    public bool isLoadmore;
    /// <summary>
    /// Shared by both tips, so only one gesture can be pending; the drag handlers act only in None
    /// or WaitRelease.
    /// </summary>
    private LoadingTipStatus mLoadingTipStatus;
    /// <summary>
    /// Height of a visible tip and also the pull distance that arms it.
    /// </summary>
    private float mLoadingTipItemHeight = 100.0f;
    /// <summary>
    /// Counts down while Loaded; reaching zero hides the refresh tip.
    /// </summary>
    private float mDataLoadedTipShowLeftTime;
	/// <summary>
	/// Becomes true after the first InitListView, after which count changes go through
	/// SetListItemCount.
	/// </summary>
	private bool 	isLoad;

    /// <summary>
    /// Drag callbacks are wired before the first request, while the list itself is initialized only
    /// once records arrive.
    /// </summary>
    protected override void Start() {
        base.Start();

        mLoopListView.mOnBeginDragLoadMoreAction = OnBeginDragLoadMore;
        mLoopListView.mOnDragingLoadMoreAction = OnDragingLoadMore;
        mLoopListView.mOnEndDragLoadMoreAction = OnEndDragLoadMore;
        mLoopListView.mOnBeginDragRefreshAction = OnBeginDragRefresh;
        mLoopListView.mOnDragingRefreshAction = OnDragingRefresh;
        mLoopListView.mOnEndDragRefreshAction = OnEndDragRefresh;
        backBtn.onClick.AddListener(OnBackBtnClicked);
        RefreshRecordData();

        Singleton<GoogleAnalyticsController>.Instance.LogScreen("Play_Record", this.GetType().ToString());
	}

    void Update() {
        UpdateTipStatus();
    }

    /// <summary>
    /// After the Loaded countdown ends, this resets to None, collapses the tip at index 0 to height
    /// 0, sets its local y to -100 and reports the size change so the view re-lays out. With None,
    /// UpdateLoadingTip and UpdateRefreshTip act the same.
    /// </summary>
    private void UpdateTipStatus() {
        if (mLoopListView.ShownItemCount == 0) {
            return;
        }

        if (mLoadingTipStatus == LoadingTipStatus.Loaded) {
            mDataLoadedTipShowLeftTime -= Time.deltaTime;
            if (mDataLoadedTipShowLeftTime <= 0) {
                mLoadingTipStatus = LoadingTipStatus.None;
                LoopListViewItem2 itemDataLoadTip = mLoopListView.GetShownItemByItemIndex(0);
                if (itemDataLoadTip == null) {
                    return;
                }
                UpdateLoadingTip(itemDataLoadTip);
                itemDataLoadTip.CachedRectTransform.localPosition = new Vector3(0, -mLoadingTipItemHeight, 0);
                mLoopListView.OnItemSizeChanged(0);
            }
        }
    }
    private void OnBackBtnClicked() {
        Singleton<SceneChangeManager>.Instance.BackScene();
    }

    /// <summary>
    /// Example: with 3 records and more data the count is 5, so 0 is the refresh tip, 1 to 3 show
    /// records 0 to 2, and 4 is the load-more tip. Without more data the count is 4, so index 4 is
    /// never requested.
    /// </summary>
    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index) {
        if (index < 0 || index > recodeList.Count + 1) {
            return null;
        }
        LoopListViewItem2 item = null;

        // First one is for refresh shown
        if (index == 0) {
            // Both tips use the prefab named "ReFreshAndLoadMoreItem" and are sized by the current
            // status, so they have zero height while None.
            item = listView.NewListViewItem("ReFreshAndLoadMoreItem");
            UpdateLoadingTip(item);
            return item;
        }

        // Last is for shown better Ux
        if (index == (recodeList.Count + 1)) {
            item = listView.NewListViewItem("ReFreshAndLoadMoreItem");
            UpdateLoadingTip(item);
            return item;
        }

        int itemIndex = index - 1;

        Recode itemData = recodeList[itemIndex];

        if (itemData == null) {
            return null;
        }
        item = listView.NewListViewItem(itemPrefab.name);
        NewRecordItem itemScript = item.GetComponent<NewRecordItem>();
        // The flag is stored on the item object, so Init runs once per object even when the view
        // reuses it for other indices.
        if (item.IsInitHandlerCalled == false) {
            item.IsInitHandlerCalled = true;
            itemScript.Init();
        }
        itemScript.SetItemData(itemData, itemIndex);

        return item;
    }
    private void UpdateLoadingTip(LoopListViewItem2 item) {
        if (item == null) {
            return;
        }
        RefreshAndLoadMoreItem itemScript = item.GetComponent<RefreshAndLoadMoreItem>();
        if (itemScript == null) {
            return;
        }
        if (mLoadingTipStatus == LoadingTipStatus.None) {
            itemScript.mRoot.SetActive(false);
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitRelease) {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = "Release to Load More";
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitLoad) {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = "Loading ...";
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.Loaded) {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = "Refreshed Success";
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
    }

    void OnBeginDragLoadMore() {
    }
    /// <summary>
    /// Arms load-more when the last record's bottom-left y plus the viewport size reaches the tip
    /// height. With a viewport of 800, a y of -700 gives 100 and arms it, while -750 gives 50 and
    /// disarms a WaitRelease.
    /// </summary>
    void OnDragingLoadMore() {
        if (mLoopListView.ShownItemCount == 0) {
            return;
        }
        if ((mLoadingTipStatus != LoadingTipStatus.None) && (mLoadingTipStatus != LoadingTipStatus.WaitRelease)) {
            return;
        }
        // Returns when the load-more tip is not shown, which includes the no-more-data case where
        // index Count+1 does not exist.
        LoopListViewItem2 itemDataLoadTip = mLoopListView.GetShownItemByItemIndex(recodeList.Count + 1);
        if (itemDataLoadTip == null) {
            return;
        }
        LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(recodeList.Count);
        if (item == null) {
            return;
        }
        float curMaxY = mLoopListView.GetItemCornerPosInViewPort(item, ItemCornerEnum.LeftBottom).y;
        if (curMaxY + mLoopListView.ViewPortSize >= mLoadingTipItemHeight) {
            if (mLoadingTipStatus != LoadingTipStatus.None) {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.WaitRelease;
            UpdateLoadingTip(itemDataLoadTip);
        }
        else {
            if (mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.None;
            UpdateLoadingTip(itemDataLoadTip);
        }
    }
    void OnEndDragLoadMore() {
        if (mLoopListView.ShownItemCount == 0) {
            return;
        }
        if ((mLoadingTipStatus != LoadingTipStatus.None) && (mLoadingTipStatus != LoadingTipStatus.WaitRelease)) {
            return;
        }
        LoopListViewItem2 itemDataLoadTip = mLoopListView.GetShownItemByItemIndex(recodeList.Count + 1);
        if (itemDataLoadTip == null) {
            return;
        }
        // The size change is reported on every release so the layout follows the tip's height, but
        // only an armed tip moves to WaitLoad and starts the request.
        mLoopListView.OnItemSizeChanged(itemDataLoadTip.ItemIndex);
        if (mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
            return;
        }
        mLoadingTipStatus = LoadingTipStatus.WaitLoad;
        UpdateLoadingTip(itemDataLoadTip);
        LoadMoreRecodeData();
    }

    /// <summary>
    /// Matches UpdateLoadingTip except for the WaitRelease message.
    /// </summary>
    void UpdateRefreshTip(LoopListViewItem2 item) {
        if (item == null) {
            return;
        }
        RefreshAndLoadMoreItem itemScript = item.GetComponent<RefreshAndLoadMoreItem>();

        Debug.Log(itemScript);
        if (itemScript == null) {
            return;
        }
        if (mLoadingTipStatus == LoadingTipStatus.None) {
            itemScript.mRoot.SetActive(false); 
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitRelease) {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = "Release to Refresh";
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.WaitLoad) {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = "Loading ...";
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
        else if (mLoadingTipStatus == LoadingTipStatus.Loaded) {
            itemScript.mRoot.SetActive(true);
            itemScript.mText.text = "Refreshed Success";
            item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mLoadingTipItemHeight);
        }
    }
    void OnBeginDragRefresh() {
    }
    /// <summary>
    /// Arms refresh once the content's local y drops below -100 and pins the tip at y 100. Moving
    /// back above that threshold while armed returns to None and puts the tip at 0.
    /// </summary>
    void OnDragingRefresh() {
        if (mLoopListView.ShownItemCount == 0) {
            return;
        }
        if ((mLoadingTipStatus != LoadingTipStatus.None) && (mLoadingTipStatus != LoadingTipStatus.WaitRelease)) {
            return;
        }
        LoopListViewItem2 itemDataRefreshTip = mLoopListView.GetShownItemByItemIndex(0);
        if (itemDataRefreshTip == null) {
            return;
        }
        ScrollRect sr = mLoopListView.ScrollRect;
        if (sr.content.localPosition.y < -mLoadingTipItemHeight) {
            if (mLoadingTipStatus != LoadingTipStatus.None) {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.WaitRelease;
            UpdateRefreshTip(itemDataRefreshTip);
			itemDataRefreshTip.GetComponent<RectTransform>().localPosition = new Vector3(0,mLoadingTipItemHeight,0);
        }
        else {
            if (mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
                return;
            }
            mLoadingTipStatus = LoadingTipStatus.None;
            UpdateRefreshTip(itemDataRefreshTip);
			itemDataRefreshTip.GetComponent<RectTransform>().localPosition = new Vector3(0,0,0);
		}
    }
    void OnEndDragRefresh() {
        if (mLoopListView.ShownItemCount == 0) {
            return;
        }
        if ((mLoadingTipStatus != LoadingTipStatus.None) && (mLoadingTipStatus != LoadingTipStatus.WaitRelease)) {
            return;
        }
        LoopListViewItem2 itemDataRefreshTip = mLoopListView.GetShownItemByItemIndex(0);
        if (itemDataRefreshTip == null) {
            return;
        }
        // Only an armed release moves to WaitLoad and reloads from the first page.
        mLoopListView.OnItemSizeChanged(itemDataRefreshTip.ItemIndex);
        if (mLoadingTipStatus != LoadingTipStatus.WaitRelease) {
            return;
        }
        mLoadingTipStatus = LoadingTipStatus.WaitLoad;
        UpdateRefreshTip(itemDataRefreshTip);
        RefreshRecordData();
    }

    /// <summary>
    /// Acts only while WaitLoad. It returns to None and sizes the view to Count+2 if more pages
    /// remain, or Count+1 otherwise, so 10 records with more data give 12 items.
    /// </summary>
    public void OnDataSourceLoadMoreFinished() {
        if (mLoopListView.ShownItemCount == 0) {
            return;
        }
        if (mLoadingTipStatus == LoadingTipStatus.WaitLoad) {
            mLoadingTipStatus = LoadingTipStatus.None;
            if (!GetHasMoreData()) {
                mLoopListView.SetListItemCount(recodeList.Count + 1, false);
            } else {
                mLoopListView.SetListItemCount(recodeList.Count + 2, false);
            }

            mLoopListView.RefreshAllShownItem();
        }
    }
    /// <summary>
    /// Acts only while WaitLoad. It enters Loaded with 0.7 seconds left, which Update counts down,
    /// then resizes the view the same way as load-more.
    /// </summary>
    public void OnDataSourceRefreshFinished() {

        if (mLoopListView.ShownItemCount == 0) {
            return;
        }
        if (mLoadingTipStatus == LoadingTipStatus.WaitLoad) {
            mLoadingTipStatus = LoadingTipStatus.Loaded;
            mDataLoadedTipShowLeftTime = 0.7f;

            LoopListViewItem2 itemDataLoadTip = mLoopListView.GetShownItemByItemIndex(0);

            if (!GetHasMoreData()) {
                mLoopListView.SetListItemCount(recodeList.Count + 1, false); 
            } else {
                mLoopListView.SetListItemCount(recodeList.Count + 2, false);
            }
            UpdateRefreshTip(itemDataLoadTip);
            mLoopListView.RefreshAllShownItem();
        }
    }
    private void RefreshRecodeList(List<Recode> newValue) {

        // SetData has already assigned recodeList, so this count equals newValue.Count. Before
        // initialization an empty result is ignored, leaving the view uninitialized until a record
        // arrives.
        if (recodeList.Count <= 0 && !isLoad) {
            return;
        }
        if (!isLoad) {
            isLoad = true;
            if (!GetHasMoreData()) {
                mLoopListView.InitListView(newValue.Count + 1, OnGetItemByIndex);
            } else {
                mLoopListView.InitListView(newValue.Count + 2, OnGetItemByIndex);
            }
        } else {
            // Page index 1 or less is treated as a refresh result and anything higher as a
            // load-more result.
            if (GetPageIndex() <= 1) {
                OnDataSourceRefreshFinished();
            } else {
                OnDataSourceLoadMoreFinished();
            }
        }

    }

    #region TestStuff
    public int GetPageIndex() {
        return RecodeManager.pageIndex;
    }

    public int GetPageSize() {
        return RecodeManager.pageSize;
    }

    public bool GetHasMoreData() {
        return RecodeManager.hasMoreData;
    }


    #endregion
    #region RefreshStuff

    /// <summary>
    /// Clears the records and, once initialized, shrinks the view to just the refresh tip.
    /// loadingPlane shows when the request starts and hides after either outcome. On failure the
    /// status returns to None and the refresh tip collapses.
    /// </summary>
    public void RefreshRecordData() {
        if (recodeList != null) {
            recodeList.Clear();

            if (isLoad) {
                mLoopListView.SetListItemCount(1, false); 
            }
        }
        RecodeManager.RefreshDatas(() => {
            loadingPlane.SetActive(true);
        }, (success, error) => {
            if (success) {
                SetData();
            } else {
                mLoadingTipStatus = LoadingTipStatus.None;
                UpdateRefreshTip(mLoopListView.GetShownItemByItemIndex(0));
                if (!string.IsNullOrEmpty(error)) {
                    TipManager.Instance().showTip(error);
                }
            }
            loadingPlane.SetActive(false);
        });
    }

    public void LoadMoreRecodeData() {
        // There is no start action here, so no loading plane. On failure the load-more tip at
        // Count+1 collapses, and the records are unchanged.
        RecodeManager.LoadMoreDatas(() => {
        }, (success, error) => {
            if (success) {
                SetData();
            } else {
                mLoadingTipStatus = LoadingTipStatus.None;
                UpdateLoadingTip(mLoopListView.GetShownItemByItemIndex(recodeList.Count + 1));
                if (!string.IsNullOrEmpty(error)) {
                    TipManager.Instance().showTip(error);
                }
            }
        });

    }

    /// <summary>
    /// recodeList is replaced, not appended to, so after a load-more GetRecode must hold every
    /// loaded page. The view reads a separate list object built here.
    /// </summary>
    private void SetData() {
        List<Recode> records = new List<Recode>();
        foreach (Recode recode in RecodeManager.GetRecode()) {
            records.Add(recode);
        }
        recodeList = records;
        RefreshRecodeList(records);
    }

    #endregion
}
