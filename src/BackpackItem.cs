/*
 * Binds one backpack product to a list cell. SetItemData fills the texts and image, then picks
 * which holders to show, by status first and type second. Init wires the toggle and the two
 * buttons. A cell click flips the product's isCheck flag, within a cap shared through
 * BackpackManager.isCheckCount, and reports the new state to the callback the owner passed in.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BackpackItem : MonoBehaviour
{
	/// <summary>
	/// Cap on checked products; this class reads BackpackManager.isCheckCount but never changes it.
	/// </summary>
	private const int maxCheckCount = 10;

	private BackpackProduct data;

	public Text productName;

	public Text recoverNum;

	public Text deadLine;

	public Text stateDetail;

	public Image productImage;

	public Toggle mToggle;

	public GameObject recoverHolder;

	public GameObject postHolder;

	public GameObject stateHolder;

	public Button buttonCell;

	public Button buttonDetail;

	public Action<BackpackProduct, bool> OnItemDidSelected;

	public Action<BackpackProduct> OnItemDetailDidSelected;

	/// <summary>
	/// Each call adds one more listener to each control, so one call per cell keeps a single
	/// handler each.
	/// </summary>
	public void Init()
	{
		mToggle.onValueChanged.AddListener(OnToggleValueChanged);
		buttonCell.onClick.AddListener(OnCellClick);
		buttonDetail.onClick.AddListener(OnDetailClick);
	}

	/// <summary>
	/// Unchecking is always allowed; checking is allowed only while fewer than 10 are checked. For
	/// example, with 10 checked, tapping an unchecked cell does nothing. Setting mToggle.isOn also
	/// raises OnToggleValueChanged, which writes the same value back into data.
	/// </summary>
	private void OnCellClick()
	{
		if (data.isCheck || BackpackManager.isCheckCount < maxCheckCount)
		{
			data.isCheck = !data.isCheck;
			mToggle.isOn = data.isCheck;
			if (OnItemDidSelected != null)
			{
				OnItemDidSelected(data, data.isCheck);
			}
		}
	}

	private void OnDetailClick()
	{
		if (OnItemDetailDidSelected != null)
		{
			OnItemDetailDidSelected(data);
		}
	}

	/// <summary>
	/// Keeps data.isCheck in step when the toggle itself flips; unlike a cell click, this path
	/// skips the cap and OnItemDidSelected. The null guard covers toggle events raised before
	/// SetItemData has run.
	/// </summary>
	private void OnToggleValueChanged(bool check)
	{
		if (data != null)
		{
			data.isCheck = check;
		}
	}

	/// <summary>
	/// Replaces the callbacks rather than adding to them, so a reused cell reports only to its
	/// latest owner.
	/// </summary>
	public void SetItemData(BackpackProduct itemData, int itemIndex, Action<BackpackProduct, bool> selectedAction, Action<BackpackProduct> detailAction)
	{
		LogHelper.Info(string.Format("SetItemData itemIndex = {0}", itemIndex));
		data = itemData;
		OnItemDidSelected = selectedAction;
		OnItemDetailDidSelected = detailAction;
		productName.text = data.name;
		recoverNum.text = data.recyclePrice.ToString();
		// Converts deadline - 1, not deadline itself, and shows only year-month-day.
		deadLine.text = DateTimeHelper.GetDate(data.deadline - 1).ToString("yyyy-MM-dd");
		mToggle.isOn = data.isCheck;
		AsyncImageDownLoadHelper.GetInstance().SetAsyncImage(ConvertHelper.CombineImageUrl(data.picture, HostManager.productHost), productImage.gameObject);
		// Layout is chosen last, after every text and the image request are set.
		CheckProductIsPass(data.type, data.status);
	}

	/// <summary>
	/// Status wins over type. CHECKFAIL and INIT show only the localized state text and make the
	/// cell non-interactive, ignoring emType; any other status falls through to the type-based
	/// layout.
	/// </summary>
	private void CheckProductIsPass(EMBackPackType emType, string statusType)
	{
		switch (statusType)
		{
		case "CHECKFAIL":
			stateDetail.text = LocalizationManager.GetTermTranslation("CheckFail");
			SetCellUI(toggleIsActive: false, buttoncellIsActive: false, recoverholderIsActive: false, postHolderIsActive: false, stateHolderIsActive: true);
			break;
		case "INIT":
			stateDetail.text = LocalizationManager.GetTermTranslation("CheckPending");
			SetCellUI(toggleIsActive: false, buttoncellIsActive: false, recoverholderIsActive: false, postHolderIsActive: false, stateHolderIsActive: true);
			break;
		default:
			SetCellTypeUI(emType);
			break;
		}
	}

	/// <summary>
	/// Normal products show the recycle-price holder; every other type shows the post holder
	/// instead. Both keep the toggle visible and the cell clickable.
	/// </summary>
	private void SetCellTypeUI(EMBackPackType type)
	{
		if (type == EMBackPackType.EMBACKPACK_NORMAL)
		{
			SetCellUI(toggleIsActive: true, buttoncellIsActive: true, recoverholderIsActive: true, postHolderIsActive: false, stateHolderIsActive: false);
		}
		else
		{
			SetCellUI(toggleIsActive: true, buttoncellIsActive: true, recoverholderIsActive: false, postHolderIsActive: true, stateHolderIsActive: false);
		}
	}

	private void SetCellUI(bool toggleIsActive, bool buttoncellIsActive, bool recoverholderIsActive, bool postHolderIsActive, bool stateHolderIsActive)
	{
		mToggle.gameObject.SetActive(toggleIsActive);
		buttonCell.interactable = buttoncellIsActive;
		recoverHolder.SetActive(recoverholderIsActive);
		postHolder.SetActive(postHolderIsActive);
		stateHolder.SetActive(stateHolderIsActive);
	}
}
