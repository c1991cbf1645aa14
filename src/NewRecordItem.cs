/*
 * Shows one redemption record row. SetItemData fills in the shop name, the start time, and a
 * localized success or fail label with a matching sprite, then requests the thumbnail
 * asynchronously into productImage. Init and OnStarClicked do nothing.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


public class NewRecordItem : MonoBehaviour {

    public GameObject productImage;

    public Image productDetails;

    public Sprite success;
    public Sprite fail;

    public Text state;
    public Text date;
    public Text productName;

    public void Init() {
    }

    #region RedeemStuff

    private void OnStarClicked(GameObject obj) {
    }


    public void SetItemData(Recode itemData, int itemIndex) {

        productName.text = itemData.shopName;

        System.DateTime startDate = itemData.startTime.GetDate();
        // Uses a fixed year-month-day, 24-hour pattern rather than a localized term.
        date.text = startDate.ToString("yyyy-MM-dd HH:mm:ss");

        if (itemData.status) {
            state.text = LocalizationManager.GetTermTranslation("GetItemStatusSuccess");
            productDetails.sprite = success;
        } else {
            state.text = LocalizationManager.GetTermTranslation("GetItemStatusFail");
            productDetails.sprite = fail;
        }

        AsyncImageDownLoadHelper.GetInstance().SetAsyncImage(ConvertHelper.CombineImageUrl(itemData.thumbnail, HostManager.productHost), productImage);

    }
}
#endregion
