/*
 * One row of bookmarked tiles; it forwards delete mode and outline changes to each tile.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SuperScrollView
{
	public class UserBookmarkedProductListItem : MonoBehaviour
	{
		public List<UserBookmarkedProductItemDetail> mItemList;

		public void Init(bool isDelete)
		{
			foreach (UserBookmarkedProductItemDetail mItem in mItemList)
			{
				mItem.Init(isDelete);
			}
		}

		public void DisableAllOutline()
		{
			foreach (UserBookmarkedProductItemDetail mItem in mItemList)
			{
				mItem.outline.SetActive(value: false);
			}
		}

		/// <summary>
		/// Entering delete mode restarts the shake animation from time 0 on layer 0. Leaving it
		/// hides the delete buttons without touching the animator.
		/// </summary>
		public void SetDeleteActive(bool isDelete)
		{
			foreach (UserBookmarkedProductItemDetail mItem in mItemList)
			{
				if (isDelete)
				{
					mItem.shakingAnimator.Play("UserBookmarkedProduct", 0, 0f);
				}
				mItem.buttonDelete.SetActive(isDelete);
			}
		}
	}
}
