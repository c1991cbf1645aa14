/*
 * Shows a shipping order's number, creation time and localized status. Two tabs rebuild the scroll
 * view's content: one row per distinct product with its quantity, or a single remark row.
 * Assigning shippingOrderDetails fills the header and rebuilds whichever tab is active. TabClick
 * switches tabs, restyles the tab buttons and rebuilds the content. Both rebuilds clear the
 * content first and load row prefabs from Resources.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using UnityEngine.EventSystems;

public class ShippingOrderDetailsPopUpView : PopupView
{
	ShippingOrderDetails _shippingOrderDetails;
    public ScrollRect mainScrollView;
    public Text orderId;
    public Text createTime;
    public Text status;
    /// <summary>
    /// Tab identifiers held in tabState; the items tab is active by default.
    /// </summary>
    const int clickItems = 0, clickRemark = 1;
    /// <summary>
    /// Quantity per distinct product, index-aligned with the unique item list built in
    /// ShowShippingItemList.
    /// </summary>
    List<int> finalListAmount = new List<int>();
    public Button tabItems;
    public Button tabRemark;
    int tabState = clickItems;
    public List<long> ids;

	public ShippingOrderDetails shippingOrderDetails {
		set{
			if (value != null) {
				_shippingOrderDetails = value;

                UpdateContent();
			}
		}
	}

	void UpdateContent(){
        orderId.text = _shippingOrderDetails.orderNo;
        createTime.text = DateTimeHelper.GetDate(_shippingOrderDetails.createTime).ToString("yyyy-MM-dd HH:mm:ss");
        // A type not matched below leaves the status text as it was.
        if (_shippingOrderDetails.type == "NORMAIL")
        {
            status.text = LocalizationManager.GetTermTranslation("ShippingOrderProcessing");
        }
        else if (_shippingOrderDetails.type == "DONE")
        {
            status.text = LocalizationManager.GetTermTranslation("ShippingOrderSent");
        }
        else if (_shippingOrderDetails.type == "IGNORED")
        {
            status.text = LocalizationManager.GetTermTranslation("ShippingOrderCancel");
        }
        CheckTabState();
	}
    public void TabClick(Button button)
    {
        // Clicking the tab that is already active does nothing, so the content is not rebuilt
        // needlessly.
        if (button.name == "ItemsTab" && tabState != clickItems)
        {
            tabState = clickItems;
            button.GetComponent<Image>().color = ColorHelper.StringToColor("#2D5D87");
            tabRemark.GetComponent<Image>().color = ColorHelper.StringToColor("#012C52");
            // Moving the chosen tab to last sibling draws it above the other tab, which is pushed
            // to first sibling.
            button.GetComponent<RectTransform>().SetAsLastSibling();
            tabRemark.GetComponent<RectTransform>().SetAsFirstSibling();
            CheckTabState();
        }
        else if (button.name == "RemarkTab" && tabState != clickRemark)
        {
            tabState = clickRemark;
            button.GetComponent<Image>().color = ColorHelper.StringToColor("#2D5D87");
            tabItems.GetComponent<Image>().color = ColorHelper.StringToColor("#012C52");
            button.GetComponent<RectTransform>().SetAsLastSibling();
            tabItems.GetComponent<RectTransform>().SetAsFirstSibling();
            CheckTabState();
        }
    }
    void CheckTabState()
    {
        if (tabState == clickItems)
        {
            ShowShippingItemList();
        }
        else
        {
            ShowShippingItemListRemark();
        }
    }
    void SetShippingItem(string url, string pname, bool cashCoupon, int amount, int index)
    {
        GameObject itemFill = mainScrollView.content.GetChild(index).gameObject;
        // The row at index must already exist under the content and carry a ShippingOrderListItem
        // component.
        itemFill.GetComponent<ShippingOrderListItem>().SetInformation(url, pname, amount.ToString(), cashCoupon);
    }

    void SetShippingItemRemark(string remark)
    {
        GameObject itemFill = mainScrollView.content.GetChild(0).gameObject;
        itemFill.GetComponent<ShippingOrderListItemRemark>().SetInformation(remark);
    }

    void ShowShippingItemListRemark()
    {
        foreach (Transform child in mainScrollView.content)
        {
            Destroy(child.gameObject);
        }
        // Destroy takes effect only at the end of the frame, so the children are detached at once
        // to make childCount zero and let GetChild(0) reach the new row.
        mainScrollView.content.DetachChildren();
        GameObject obj = (GameObject)Resources.Load("Prefabs/ShippingOrderListItemRemark", typeof(GameObject));
        GameObject.Instantiate(obj, mainScrollView.content);
        SetShippingItemRemark(_shippingOrderDetails.remark);
    }

    void ShowShippingItemList()
    {
        foreach (Transform child in mainScrollView.content)
        {
            Destroy(child.gameObject);
        }
        mainScrollView.content.DetachChildren();
        finalListAmount.Clear();

        List<OrderItems> uniqueItems = new List<OrderItems>();
        List<long> uniqueProductIds = new List<long>();
        // Items are grouped by productId in first-seen order; for productIds 7, 3, 7 this gives
        // rows for 7 and 3 with amounts 2 and 1.
        foreach (OrderItems order in ShippingOrderDetails.GetOrderItems())
        {
            if (!(uniqueProductIds.Contains(order.productId) == true))
            {
                uniqueItems.Add(order);
                uniqueProductIds.Add(order.productId);
                finalListAmount.Add(1);
            }
            else
            {
                finalListAmount[uniqueProductIds.IndexOf(order.productId)]++;
            }

        }

        // The content was just detached, so count starts at zero and one prefab row is created per
        // distinct product.
        int count = mainScrollView.content.childCount;

        if (uniqueItems.Count > count)
        {
            for (int i = 0; i < (uniqueItems.Count - count); i++)
            {
                GameObject obj = (GameObject)Resources.Load("Prefabs/ShippingOrderListItem", typeof(GameObject));
                GameObject.Instantiate(obj, mainScrollView.content);
            }
            count = uniqueItems.Count;
        }

        for (int i = 0; i < count; i++)
        {
            if (uniqueItems.Count > i)
            {
                // Row i shows uniqueItems[i] with finalListAmount[i], relying on both lists
                // sharing indices.
                SetShippingItem(uniqueItems[i].picture, uniqueItems[i].productName, uniqueItems[i].cashCoupon, finalListAmount[i], i);
            }
            else
            {
                Destroy(mainScrollView.content.GetChild(i).gameObject);
            }
        }
    }
}
