/*
 * Product card in a scroll list. Setting product fills the name, price, status badge, discount
 * parts and thumbnail. A tap calls the callback, stores the product on the current room and opens
 * the room scene.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SuperScrollView
{
	public class ProductItemDetail : MonoBehaviour
	{
		private Product _product;

		public GameObject rawImageGO;

		public Image imageStateBg;

		public Image imageStatePoint;

		public Text textState;

		public Text textPrice;

		public Text textProductName;

		public Text textDiscountPrice;

		public List<GameObject> listDiscountGameObject = new List<GameObject>();

		public Action<Product> OnClickCallback;

		/// <summary>
		/// Badge colors: blue for PLAYING, green for STANDBY, orange for ABNORMAL.
		/// </summary>
		private Color blue = new Color(0.5607843f, 0.827451f, 0.8862745f, 1f);

		private Color green = new Color(0.5176471f, 0.8f, 0.4156863f, 1f);

		private Color orange = new Color(1f, 0.7058824f, 0f, 1f);

		public Product product
		{
			set
			{
				if (value != null)
				{
					_product = value;
					UpdateContent();
				}
			}
		}

		/// <summary>
		/// Empty, but ProductListItem.Init calls it on each card.
		/// </summary>
		public void Init()
		{
		}

		public void OnProductClick()
		{
			if (_product != null)
			{
				if (OnClickCallback != null)
				{
					OnClickCallback(_product);
				}
				// The product is stored on the room before the scene changes.
				RoomManager.GetRoom().bean = _product;
				Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.ROOM_SCENE);
			}
		}

		private void UpdateContent()
		{
			textProductName.text = _product.name;
			textPrice.text = _product.price.ToString();
			// Any other status leaves the badge as it was, which on a reused card comes from its
			// earlier product.
			switch (_product.status)
			{
			case "PLAYING":
				imageStatePoint.color = Color.white;
				imageStateBg.color = blue;
				textState.text = LocalizationManager.GetTermTranslation("RoomStatePlaying");
				break;
			case "STANDBY":
				imageStatePoint.color = Color.white;
				imageStateBg.color = green;
				textState.text = LocalizationManager.GetTermTranslation("RoomStateIdle");
				break;
			case "ABNORMAL":
				imageStatePoint.color = Color.red;
				imageStateBg.color = orange;
				textState.text = LocalizationManager.GetTermTranslation("RoomStateRepairing");
				break;
			}
			for (int i = 0; i < listDiscountGameObject.Count; i++)
			{
				// A discount of -1 hides every discount object; any other value shows them all.
				listDiscountGameObject[i].SetActive(_product.discount != -1);
			}
			// The discount price text is written even when its objects are hidden.
			textDiscountPrice.text = _product.discountPrice.ToString();
			AsyncImageDownLoadHelper.GetInstance().SetAsyncImage(ConvertHelper.CombineImageUrl(_product.thumbnail, HostManager.productHost), rawImageGO);
		}
	}
}
