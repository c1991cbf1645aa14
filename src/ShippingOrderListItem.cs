/*
 * Fills one product line of a shipping order. It starts an asynchronous thumbnail load from url
 * combined with HostManager.productHost, shows name and amount as given, and shows a localized Yes
 * or No for cashCoupon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShippingOrderListItem : MonoBehaviour
{
    public GameObject       productImageGameObject;

    public Text             productName;
    public Text             productAmount;
    public Text             isCashCoupon;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Initlal the information here 
    /// </summary>
    public void SetInformation(string url, string name, string amount, bool cashCoupon)
    {
        AsyncImageDownLoadHelper.GetInstance().SetAsyncImage(ConvertHelper.CombineImageUrl(url, HostManager.productHost), productImageGameObject);
        productName.text = name;
        productAmount.text = amount;
        if (cashCoupon) {
            isCashCoupon.text = I2.Loc.LocalizationManager.GetTermTranslation("Yes");
        } else {
            isCashCoupon.text = I2.Loc.LocalizationManager.GetTermTranslation("No");
        }
       
    }


}
