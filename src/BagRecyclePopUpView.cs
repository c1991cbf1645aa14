/*
 * Popup summing up the checked backpack products. Assigning backpackProduct collects the names,
 * ids and summed recycle price of the checked items. It then resizes the scroll content to hold
 * exactly one row per name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagRecyclePopUpView : PopupView
{
	public ScrollRect mainScrollView;

	public Text textRecycleTotal;

	public int recycleAmount;

	/// <summary>
	/// Rebuilt on each update; holds the productId of each checked item, in list order.
	/// </summary>
	public List<long> ids;

	private List<BackpackProduct> _backpackProduct;

	/// <summary>
	/// A null value is ignored, leaving the previous list and totals on screen.
	/// </summary>
	public List<BackpackProduct> backpackProduct
	{
		set
		{
			if (value != null)
			{
				_backpackProduct = value;
				UpdateContent();
			}
		}
	}

	private void UpdateContent()
	{
		List<string> list = new List<string>();
		ids = new List<long>();
		int totalPrice = 0;
		foreach (BackpackProduct item in _backpackProduct)
		{
			if (item.isCheck)
			{
				list.Add(item.name);
				ids.Add(item.productId);
				totalPrice += item.recyclePrice;
			}
		}
		ShowRecycleList(list);
		textRecycleTotal.text = totalPrice.ToString();
		// recycleAmount always equals the total shown in textRecycleTotal.
		recycleAmount = totalPrice;
	}

	private void SetRecycleItem(string recycleProductName, int index)
	{
		GameObject gameObject = mainScrollView.content.GetChild(index).gameObject;
		gameObject.GetComponent<BackpackRecycleListItem>().SetName(recycleProductName);
	}

	/// <summary>
	/// Adds prefab rows until there are list.Count of them, names each row, and destroys the
	/// extras. For example, 5 rows and 3 names: rows 0-2 are renamed and rows 3-4 are destroyed.
	/// Destroy is deferred to the end of the frame, so destroyed rows still count in childCount
	/// until then.
	/// </summary>
	private void ShowRecycleList(List<string> list)
	{
		int childCount = mainScrollView.content.childCount;
		if (list.Count > childCount)
		{
			for (int i = 0; i < list.Count - childCount; i++)
			{
				GameObject original = (GameObject)Resources.Load("Prefabs/BackpackRecycleListItem", typeof(GameObject));
				UnityEngine.Object.Instantiate(original, mainScrollView.content);
			}
			childCount = list.Count;
		}
		for (int j = 0; j < childCount; j++)
		{
			if (list.Count > j)
			{
				SetRecycleItem(list[j], j);
			}
			else
			{
				UnityEngine.Object.Destroy(mainScrollView.content.GetChild(j).gameObject);
			}
		}
	}
}
