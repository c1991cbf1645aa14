/*
 * Shows an endlessly looping, auto-advancing banner carousel with a row of page dots. Start asks
 * BannerManager for banner data. When the data arrives, setting the page count builds one dot per
 * banner and then initialises the looping list. After that, Update moves the snap target forward
 * every definiteTime seconds unless the user is dragging. The list asks OnGetItemByIndex for
 * unbounded positive and negative indices, which are wrapped onto the banner list, and each snap
 * change recolours the dots to mark the current page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using DG.Tweening;
using UnityEngine.Events;

public class BannerViewController : MonoBehaviour
{
    public LoopListView2 mLoopListView;
    public GameObject dots;
    public Transform mDotsRootObj;
    public Transform content;
    private int _mPageCount;
    private List<Banner> listBanner;
    private float timer = 0f;
    public float definiteTime = 5.0f;
    private List<Image> listDot = new List<Image>();
    /// <summary>
    /// Write-only. The dots are built before InitPage so they already exist when the list starts
    /// raising snap callbacks that colour them.
    /// </summary>
    private int mPageCount
    {
        set
        {
            _mPageCount = value;
            InitDots();


            InitPage();
        }
    }
    private void Start()
    {
        BannerManager.GetBannerListData(OnBannerLoadComplete);
    }

    void Update()
    {
        // Zero means no data has loaded yet or no valid banner exists, so autoplay stays off.
        if (_mPageCount == 0)
            return;

        BannerPlay();
    }

    private void OnBannerLoadComplete(bool success)
    {
        if (success)
        {
            listBanner = BannerManager.GetValidBanner();
            mPageCount = listBanner.Count;
        }
    }

    void InitPage()
    {
        LoopListViewInitParam initParam = LoopListViewInitParam.CopyDefaultInitParam();
        initParam.mSnapVecThreshold = 99999;
        mLoopListView.mOnSnapNearestChanged = OnSnapNearestChanged;
        // A negative item count makes the SuperScrollView list unbounded in both directions, so
        // autoplay can keep raising the snap index without ever reaching an end.
        mLoopListView.InitListView(-1, OnGetItemByIndex, initParam);
    }

    void InitDots()
    {
        for (int i = 0; i < _mPageCount; i++)
        {
            GameObject item = GameObject.Instantiate(dots);
            item.transform.SetParent(mDotsRootObj, false);
        }

        // Collects dot images by walking every child of the root rather than the new instances, so
        // listDot position i matches child position i.
        int childCount = mDotsRootObj.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform itemTransform = mDotsRootObj.GetChild(i);
            listDot.Add(itemTransform.GetComponent<Image>());
        }
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int pageIndex)
    {
        if (_mPageCount == 0)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("BannerItem");
        BannerItem cellViewItemScript = item.GetComponent<BannerItem>();
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }

        // Maps any list index onto a banner. With 3 pages: index 4 gives 1; index -1 gives 3 + 0 -
        // 1 = 2; index -3 gives 3 + (-2) - 1 = 0; index -4 gives 2 again.
        var realIndex = pageIndex < 0 ? _mPageCount + (pageIndex + 1) % _mPageCount - 1 : pageIndex % _mPageCount;
        Banner banner = listBanner[realIndex];
        cellViewItemScript.banner = banner;
        return item;
    }

    void OnSnapNearestChanged(LoopListView2 listView, LoopListViewItem2 item)
    {
        UpdateAllDots();
    }
    void UpdateAllDots()
    {
        int index = mLoopListView.CurSnapNearestItemIndex;
        int CurPageIndex = 0;
        // Index 0 falls through to page 0. Positive indices use a plain remainder. Negative ones
        // add _mPageCount because C# keeps the sign of the remainder; for example -1 with 3 pages
        // gives (-1 + 3) % 3 = 2.
        if (index > 0)
        {
            CurPageIndex = index % _mPageCount;
        }
        else if (index < 0)
        {
            CurPageIndex = (index % _mPageCount + _mPageCount) % _mPageCount;
        }

        for (int i = 0; i < listDot.Count; i++)
        {
            Image image = listDot[i];
            if (i != CurPageIndex)
                image.color = new Color(1, 1, 1, 200 / 255f);
            else
            {
                // Only the current page gets the yellow tint; every other dot is white at the same
                // alpha.
                image.color = new Color(255 / 255f, 207 / 255f, 0 / 255f, 200 / 255f);
            }
        }
    }

    private void BannerPlay()
    {
        // Dragging resets the timer, so autoplay waits a full interval after the user lets go.
        if (mLoopListView.IsDraging)
        {
            timer = 0;
            return;
        }
        timer += Time.deltaTime;
        // With definiteTime 5, the advance happens on the first frame after more than 5 seconds
        // have built up without a drag.
        if (timer <= definiteTime)
            return;
        SetSnapIndex(1);
    }

    void SetSnapIndex(int offset)
    {
        timer = 0f;
        int index = mLoopListView.CurSnapNearestItemIndex;
        // The index is not wrapped here because the list is unbounded. OnGetItemByIndex and
        // UpdateAllDots do the wrapping.
        int toIndex = index + offset;
        mLoopListView.SetSnapTargetItemIndex(toIndex);
    }
}
