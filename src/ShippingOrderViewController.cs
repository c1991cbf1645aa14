/*
 * The shipping orders (ShippingOrderScene): one ShippingOrderItem row per order from
 * ShippingOrderManager; a pull down reloads the list, a pull up loads the next page while there is one.
 */
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class ShippingOrderViewController : BaseViewController
{
    public LoopListView2 mLoopListView;
    public LoopListViewItem2 itemPrefab;
    public Button buttonBack;

    private bool isInit;

    /// <summary>
    /// Wires the back button and the two drag actions, then starts the first load; the list view
    /// itself is only set up once data arrives.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        buttonBack.onClick.AddListener(() => Singleton<SceneChangeManager>.Instance.BackScene());
        mLoopListView.mOnEndDragRefreshAction = RefreshData;
        mLoopListView.mOnEndDragLoadMoreAction = () =>
        {
            // A pull up with no further page does nothing; the load-more call passes null where
            // RefreshData passes the loading overlay.
            if (ShippingOrderManager.hasMoreData)
            {
                ShippingOrderManager.LoadMoreDatas(null, OnDataLoaded);
            }
        };
        RefreshData();
    }

    void RefreshData()
    {
        // The first callback shows the loading overlay that OnDataLoaded dismisses.
        ShippingOrderManager.RefreshDatas(() =>
        {
            TipManager.Instance().ShowLoading(string.Empty);
        }, OnDataLoaded);
    }

    void OnDataLoaded(bool success, string error)
    {
        TipManager.Instance().DismissLoading();
        if (!success)
        {
            TipManager.Instance().showTip(error);
            return;
        }
        int count = ShippingOrderManager.GetShippingOrder().Count;
        // The first successful result sets the list up with its item getter; later ones only
        // change the count and redraw the visible rows. If the first load fails, the list stays
        // uninitialized until a later load succeeds.
        if (!isInit)
        {
            isInit = true;
            mLoopListView.InitListView(count, OnGetItemByIndex);
        }
        else
        {
            mLoopListView.SetListItemCount(count, false);
            mLoopListView.RefreshAllShownItem();
        }
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // Indexes outside the current order list get no item.
        if (index < 0 || index >= ShippingOrderManager.GetShippingOrder().Count)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem(itemPrefab.name);
        ShippingOrderItem itemScript = item.GetComponent<ShippingOrderItem>();
        // Pooled items are reused, so Init runs once per item object while SetItemData runs on
        // every fetch.
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
            itemScript.Init();
        }
        itemScript.SetItemData(ShippingOrderManager.GetShippingOrder()[index], index);
        return item;
    }
}
