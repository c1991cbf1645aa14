/*
 * Filter popup. On Start it rebuilds its content with one item per grouping from ProductManager.
 * Confirm saves the choices for logged-in users or broadcasts a category update otherwise. Tapping
 * the dim background reloads the saved choices without broadcasting. Reset clears each item but
 * keeps the popup open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GroupPopupView : PopupView
{
	public Transform content;

	public GameObject groupCategoryItemGO;

	public GameObject groupPriceItemGO;

	protected override void Start()
	{
		base.Start();
		UpdateContent();
		Singleton<GoogleAnalyticsController>.Instance.LogScreen("Filter_Screen", GetType().ToString());
	}

	protected override void Update()
	{
		base.Update();
	}

	private void UpdateContent()
	{
		// Destroy is deferred, so old items stay until the frame ends while the new ones are
		// appended after them.
		foreach (Transform item in content)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		foreach (Grouping grouping in ProductManager.GetGrouping())
		{
			// Grouping id 999 gets a price filter item; every other id gets a category item.
			if (grouping.id != 999)
			{
				GroupCategoryItem categoryItem = UnityEngine.Object.Instantiate(groupCategoryItemGO).GetComponent<GroupCategoryItem>();
				categoryItem.grouping = grouping;
				// worldPositionStays false keeps each item's layout values relative to the
				// content.
				categoryItem.transform.SetParent(content, worldPositionStays: false);
			}
			else
			{
				GroupPriceFliterItem priceItem = UnityEngine.Object.Instantiate(groupPriceItemGO).GetComponent<GroupPriceFliterItem>();
				priceItem.grouping = grouping;
				priceItem.transform.SetParent(content, worldPositionStays: false);
			}
		}
	}

	/// <summary>
	/// Branch work runs first; the base call afterwards handles closing.
	/// </summary>
	public override void OnButtonClickWithClose(Button button)
	{
		if (button.name == "ButtonConfirm")
		{
			if (UserManager.hasLogin)
			{
				ProductManager.SavaUserSearchHabitData();
			}
			else
			{
				SimpleBroadcastEvent.CategoryUpdated();
			}
			Singleton<GoogleAnalyticsController>.Instance.LogCategoryFilterEvent();
		}
		else if (button.name == "DimBg")
		{
			// Passing broadcast false reloads the stored data without announcing a change.
			ProductManager.GetUserSearchHabitData(broadcast: false);
		}
		base.OnButtonClickWithClose(button);
	}

	/// <summary>
	/// The base handler runs first, then Reset goes to every price item and every category item
	/// under the content.
	/// </summary>
	public override void OnButtonClick(Button button)
	{
		base.OnButtonClick(button);
		if (button.name == "ButtonReset")
		{
			GroupPriceFliterItem[] priceItems = content.GetComponentsInChildren<GroupPriceFliterItem>();
			for (int i = 0; i < priceItems.Length; i++)
			{
				priceItems[i].Reset();
			}
			GroupCategoryItem[] categoryItems = content.GetComponentsInChildren<GroupCategoryItem>();
			for (int i = 0; i < categoryItems.Length; i++)
			{
				categoryItems[i].Reset();
			}
		}
	}
}
