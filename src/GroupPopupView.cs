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
		foreach (Transform item in content)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		foreach (Grouping grouping in ProductManager.GetGrouping())
		{
			if (grouping.id != 999)
			{
				GroupCategoryItem component = UnityEngine.Object.Instantiate(groupCategoryItemGO).GetComponent<GroupCategoryItem>();
				component.grouping = grouping;
				component.transform.SetParent(content, worldPositionStays: false);
			}
			else
			{
				GroupPriceFliterItem component2 = UnityEngine.Object.Instantiate(groupPriceItemGO).GetComponent<GroupPriceFliterItem>();
				component2.grouping = grouping;
				component2.transform.SetParent(content, worldPositionStays: false);
			}
		}
	}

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
			ProductManager.GetUserSearchHabitData(broadcast: false);
		}
		base.OnButtonClickWithClose(button);
	}

	public override void OnButtonClick(Button button)
	{
		base.OnButtonClick(button);
		if (button.name == "ButtonReset")
		{
			GroupPriceFliterItem[] componentsInChildren = content.GetComponentsInChildren<GroupPriceFliterItem>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].Reset();
			}
			GroupCategoryItem[] categoryItems = content.GetComponentsInChildren<GroupCategoryItem>();
			for (int i = 0; i < categoryItems.Length; i++)
			{
				categoryItems[i].Reset();
			}
		}
	}
}
