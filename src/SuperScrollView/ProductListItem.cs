/*
 * One row of the product list, holding several detail cards; Init forwards to each card.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SuperScrollView
{
	public class ProductListItem : MonoBehaviour
	{
		public List<ProductItemDetail> mItemList;

		public void Init()
		{
			foreach (ProductItemDetail mItem in mItemList)
			{
				mItem.Init();
			}
		}
	}
}
