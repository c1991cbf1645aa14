/*
 * Shows the user's bookmarked products as horizontal pages of four and lets the user delete them
 * in an edit mode. Start and RefreshList turn the bookmark count from BookmarkManager into a page
 * count, and OnGetItemByIndex fills each page's four slots from the bookmark and thumbnail lists.
 * Every page built is also added to bookmarkedProduct, so the edit toggle and outline reset can
 * reach the rows that exist. OnEndDrag picks the page to snap to, and Update shows or hides the
 * next and previous arrows from the snapped page.
 */
using SuperScrollView;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserBookmarkedProductViewController : MonoBehaviour
{
    public LoopListView2 mLoopListView;
    protected const int mItemCountPerRow = 4;

    protected bool isInit = false;

    public bool isDelete = false;

    protected LoadingTipStatus mLoadingTipStatus = LoadingTipStatus.None;
    protected float mLoadingTipItemHeight = 100f;
    protected float mDataLoadedTipShowLeftTime = 0f;
    protected LoopListViewInitParam loopListViewInitParam = null;

    public BookmarkProductViewController bookmarkProductViewController;
    public BookmarkViewController bookmarkViewController;

    public Button buttonEdit;

    public Sprite editSprite;
    public Sprite finishSprite;

    public GameObject next;
    public GameObject previous;

    private int mBookmarkCount;
    private const int pageSnapVecThreshold = 99999;
    private bool isLoadData;
    private bool dotsInited;
    private bool setViewPort;

    public List<UserBookmarkedProductListItem> bookmarkedProduct;

    /// <summary>
    /// Number of pages, kept in step with mBookmarkCount by Start and RefreshList; it stays -1 until
    /// Start runs.
    /// </summary>
    private int pageCount = -1;

    protected virtual void Awake()
    {
        
    }

    /// <summary>
    /// Sets the arrows from the snapped page and the page count. With 3 pages, page 0 shows only
    /// next, page 1 shows both, and page 2 shows only previous. With 0 or 1 page both arrows are
    /// hidden.
    /// </summary>
    private void Update()
    {
        int index = mLoopListView.CurSnapNearestItemIndex;

        if (index == 0 && pageCount <= 1)
        {
            next.SetActive(false);
            previous.SetActive(false);
        }
        else if (index == 0 && pageCount > 0)
        {
            next.SetActive(true);
            previous.SetActive(false);
        }
        else if (index > 0 && index != pageCount - 1 && pageCount > 0)
        {
            next.SetActive(true);
            previous.SetActive(true);
        }
        else if (index > 0 && index == pageCount - 1)
        {
            next.SetActive(false);
            previous.SetActive(true);
        }
    }

    public void Start()
    {
        // The page count is the number of bookmarks divided by four, rounded up: 9 bookmarks
        // give 9/4 = 2 with remainder 1, so 3 pages.
        mBookmarkCount = BookmarkManager.GetBookmarkProduct().Count;
        int page = mBookmarkCount / mItemCountPerRow;
        if (mBookmarkCount % mItemCountPerRow > 0)
        {
            page++;
        }

        Debug.Log("mPageCount/4: " + page);

        pageCount = page;
       
        LoopListViewInitParam initParam = LoopListViewInitParam.CopyDefaultInitParam();
        // A very large threshold goes with OnEndDrag, which chooses the snap target itself from
        // the drag speed and position.
        initParam.mSnapVecThreshold = pageSnapVecThreshold;

        mLoopListView.mOnSnapNearestChanged = OnSnapNearestChanged;
        mLoopListView.mOnBeginDragAction = OnBeginDrag;
        mLoopListView.mOnDragingAction = OnDraging;
        mLoopListView.mOnEndDragAction = OnEndDrag;
        
        mLoopListView.InitListView(page, OnGetItemByIndex, initParam);
    }

    /// <summary>
    /// No range check is done here; Update hides this arrow on the last page.
    /// </summary>
    public void NextPage()
    {
        mLoopListView.SetSnapTargetItemIndex(mLoopListView.CurSnapNearestItemIndex + 1);
    }

    public void PreviousPage()
    {
        mLoopListView.SetSnapTargetItemIndex(mLoopListView.CurSnapNearestItemIndex - 1);
    }

    void OnSnapNearestChanged(LoopListView2 listView, LoopListViewItem2 item)
    {
       
    }

    void OnBeginDrag()
    {
      
    }

    void OnDraging()
    {

    }

    /// <summary>
    /// Picks the page to snap to from the horizontal release speed and where the nearest page's
    /// left edge sits in the viewport.
    /// </summary>
    void OnEndDrag()
    {
       
        float moveSpeed = mLoopListView.ScrollRect.velocity.x;
        int nearestIndex = mLoopListView.CurSnapNearestItemIndex;

        LoopListViewItem2 item = mLoopListView.GetShownItemByItemIndex(nearestIndex);
        if (item == null)
        {
            // If the nearest page is not on screen there is no corner to test, so any pending snap
            // is dropped.
            mLoopListView.ClearSnapData();
            return;
        }

        // make the snap target the nearest item.
        if (Mathf.Abs(moveSpeed) < 100)
        {
            mLoopListView.SetSnapTargetItemIndex(nearestIndex);
            return;
        }

        
        // A positive x means the nearest page's left edge is right of the viewport's left, so the
        // page before it is partly visible. A rightward fling then goes back one page, and a
        // leftward fling stays on the nearest page.
        Vector3 pos = mLoopListView.GetItemCornerPosInViewPort(item, ItemCornerEnum.LeftTop);
        if (pos.x > 0)
        {
            if (moveSpeed > 0)
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex - 1);
            }
            else
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex);
            }
        }
        else if (pos.x < 0)
        {
            if (moveSpeed > 0)
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex);
            }
            else
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex + 1);
            }
        }
        else
        {

            if (moveSpeed > 0)
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex - 1);
            }
            else
            {
                mLoopListView.SetSnapTargetItemIndex(nearestIndex + 1);
            }
        }
    }
    


    /// <summary>
    /// The cached rows are cleared first because RefreshAllShownItem calls OnGetItemByIndex again,
    /// which adds each rebuilt row back to bookmarkedProduct.
    /// </summary>
    public void RefreshList()
    {
        bookmarkedProduct.Clear();
        mBookmarkCount = BookmarkManager.GetBookmarkProduct().Count;
        int page = mBookmarkCount / mItemCountPerRow;
        if (mBookmarkCount % mItemCountPerRow > 0)
        {
            page++;
        }

        pageCount = page;
        mLoopListView.SetListItemCount(page, false);
        mLoopListView.RefreshAllShownItem();
    }

    /// <summary>
    /// Toggles edit mode and swaps the button sprite and localized label. Leaving edit mode also
    /// clears row outlines and asks bookmarkProductViewController to reload. In either direction,
    /// an empty bookmark list shows the empty background.
    /// </summary>
    public void EnableDelete()
    {
        if (!isDelete)
        {
            isDelete = true;
            buttonEdit.GetComponent<Image>().sprite = finishSprite;
            buttonEdit.GetComponentInChildren<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation("Done");
            SetDeleteActive(isDelete);
        }
        else
        {
            isDelete = false;
            buttonEdit.GetComponent<Image>().sprite = editSprite;
            buttonEdit.GetComponentInChildren<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation("Edit");
            SetDeleteActive(isDelete);
            DisableAllOutline();
            bookmarkProductViewController.RefreshData();
        }

        if (BookmarkManager.GetBookmarkProduct().Count == 0)
            bookmarkViewController.ShowEmptyBg();
    }

    /// <summary>
    /// set data to each item in ListView, each item is UserBookmarkedProductListItem
    /// </summary>
    protected virtual LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }

        LoopListViewItem2 item = null;
        item = listView.NewListViewItem("UserBookmarkedProductItem");

        var listItem = item.GetComponent<UserBookmarkedProductListItem>();
        // Each new row takes the current isDelete, so rows built during edit mode show their
        // delete controls.
        listItem.Init(isDelete);

        for (int i = 0; i < mItemCountPerRow; ++i)
        {
            int itemIndex = index * mItemCountPerRow + i;
            if (itemIndex >= mBookmarkCount)
            {
                listItem.mItemList[i].gameObject.SetActive(false);
                continue;
            }

            string productNo = BookmarkManager.GetBookmarkProduct()[itemIndex];

            if (productNo != null)
            {
                listItem.mItemList[i].gameObject.SetActive(true);

                listItem.mItemList[i].bookmarkProductViewController = bookmarkProductViewController;
                listItem.mItemList[i].userBookmarkedProductViewController = this;
                listItem.mItemList[i].productNo = productNo;
                listItem.mItemList[i].ProductThumbnail = BookmarkManager.GetBookmarkThumbnails()[itemIndex];
            }
            else
            {
                listItem.mItemList[i].gameObject.SetActive(false);
            }
        }

        bookmarkedProduct.Add(listItem);
        return item;
    }

    

    public void DisableAllOutline()
    {
        foreach (var item in bookmarkedProduct)
        {
            item.DisableAllOutline();
        }
    }

    private void SetDeleteActive(bool isDelete)
    {
        foreach (var item in bookmarkedProduct)
        {
            item.SetDeleteActive(isDelete);
        }
    }
}
