/*
 * Shows one shipping order row. SetItemData stores the order and picks a background sprite and
 * localized status from its type. ShowDetailsPopUp requests that order's details, shows a loading
 * indicator meanwhile, and on success opens the details popup.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ShippingOrderItem : MonoBehaviour
{
    public Image itemBg;

    public Sprite recordOnGoing;
    public Sprite recordOnCancel;

    public Text orderNo;
    public Text type;

    private ShippingOrder order;

    public void Init() { 

    }

    public void ShowDetailsPopUp()
    {
        // Needs SetItemData first, because it reads order.id. The first callback runs when the
        // request starts and the second when it completes.
        ShippingOrderManager.GetShippingOrderDetail(
            order.id,
            () =>
            {
                TipManager.Instance().ShowLoading(string.Empty);
            },
            (bool success, string errorInfo) =>
            {
                // Loading is dismissed before checking success, so the indicator closes on both
                // outcomes.
                TipManager.Instance().DismissLoading();
                if (!success)
                {
                    TipManager.Instance().showTip(errorInfo);
                    return;
                }

                ShippingOrderDetailsPopUpView detailsPopUp = Singleton<PopupController>.Instance.OpenPopup(PopupController.PopupType.ShippingOrderDetailsPopUp) as ShippingOrderDetailsPopUpView;
                // The details are read from ShippingOrderManager rather than passed to the
                // callback.
                detailsPopUp.shippingOrderDetails = ShippingOrderManager.shippingOrderDetails;
            }
        );
    }

    public void SetItemData(ShippingOrder itemData, int itemIndex)
    {
        order = itemData;

        orderNo.text = itemData.orderNo;
        // Type strings are compared exactly and case-sensitively. Any other value leaves the
        // sprite and text from before unchanged.
        if (itemData.type == "NORMAIL")
        {
            itemBg.sprite = recordOnGoing;
            type.text = LocalizationManager.GetTermTranslation("ShippingOrderProcessing");
        }
        else if (itemData.type == "DONE")
        {
            itemBg.sprite = recordOnCancel;
            type.text = LocalizationManager.GetTermTranslation("ShippingOrderSent");
        }
        else if (itemData.type == "IGNORED")
        {
            itemBg.sprite = recordOnCancel;
            type.text = LocalizationManager.GetTermTranslation("ShippingOrderCancel");
        }
    }
}
