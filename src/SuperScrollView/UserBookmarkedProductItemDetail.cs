/*
 * Bookmarked product tile. Setting ProductThumbnail loads its image. Outside delete mode, a tap
 * highlights this tile and refreshes the detail view with productNo. RemoveBookmark deletes the
 * bookmark and refreshes the list. productNo and both controllers are set as fields by the owner.
 */
using UnityEngine;

namespace SuperScrollView
{
	public class UserBookmarkedProductItemDetail : MonoBehaviour
	{
		private Product _product;

		public BookmarkProductViewController bookmarkProductViewController;

		public UserBookmarkedProductViewController userBookmarkedProductViewController;

		public Animator shakingAnimator;

		public string productNo;

		private string _productThumbnail;

		public GameObject outline;

		public GameObject rawImageGO;

		public GameObject buttonDelete;

		private Color blue = new Color(0.5607843f, 0.827451f, 0.8862745f, 1f);

		private Color green = new Color(0.5176471f, 0.8f, 0.4156863f, 1f);

		private Color orange = new Color(1f, 0.7058824f, 0f, 1f);

		public string ProductThumbnail
		{
			set
			{
				// A null value is ignored, keeping the previous image.
				if (value != null)
				{
					_productThumbnail = value;
					UpdateContent();
				}
			}
		}

		public void Init(bool isDelete)
		{
			buttonDelete.SetActive(isDelete);
		}

		/// <summary>
		/// Clearing every outline first leaves this tile as the only highlighted one.
		/// </summary>
		public void OnProductClick()
		{
			if (!userBookmarkedProductViewController.isDelete)
			{
				userBookmarkedProductViewController.DisableAllOutline();
				outline.SetActive(value: true);
				bookmarkProductViewController.RefreshData(productNo);
			}
		}

		public void RemoveBookmark()
		{
			// Both productNo and the thumbnail go to BookmarkManager, then the list is rebuilt.
			BookmarkManager.RemoveBookmarkProductNo(productNo, _productThumbnail);
			userBookmarkedProductViewController.RefreshList();
		}

		private void UpdateContent()
		{
			AsyncImageDownLoadHelper.GetInstance().SetAsyncImage(ConvertHelper.CombineImageUrl(_productThumbnail, HostManager.productHost), rawImageGO);
		}
	}
}
