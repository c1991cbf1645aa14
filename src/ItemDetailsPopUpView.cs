/*
 * Shows one backpack item's details in a popup. Assigning backpackProductDetail fills the title,
 * picture, number, creation time and a localized source label in one pass through UpdateContent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using UnityEngine.EventSystems;

public class ItemDetailsPopUpView : PopupView
{
    public Text textButton;
    public GameObject imageGameObject;
    public Text textItemID;
    public Text textTime;
    public Text textSource;

	BackpackProductDetail _backpackProductDetail;
	public BackpackProductDetail backpackProductDetail {
		set{
			// A null assignment is ignored, so the popup keeps showing whatever item it last
			// displayed.
			if (value != null) {
				_backpackProductDetail = value;

                UpdateContent();
			}
		}
	}

	void UpdateContent(){
        title = _backpackProductDetail.name;

        AsyncImageDownLoadHelper.GetInstance().SetAsyncImage(ConvertHelper.CombineImageUrl(_backpackProductDetail.pictureDetail, HostManager.productHost), imageGameObject, 0);

        textItemID.text = _backpackProductDetail.number;
        textTime.text = DateTimeHelper.GetDate(_backpackProductDetail.createTime).ToString("yyyy-MM-dd HH:mm:ss");

        if (_backpackProductDetail.source == "play")
        {
            textSource.text = LocalizationManager.GetTermTranslation("ItemGetSourceFromPlay");
        }
        else if (_backpackProductDetail.source == "compensate")
        {
            textSource.text = LocalizationManager.GetTermTranslation("ItemGetSourceFromCompensate");
        }
        else
        {
            // Any source other than the two known values clears the label, so a reused popup never
            // keeps the previous item's source.
            textSource.text = string.Empty;
        }
	}
}
