/*
 * Address cell. Setting address fills the contact texts and shows either the address content or,
 * when addressId is -1, the add-new content. Both click handlers report the cell's index, then
 * open the address detail scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NewAddressItem : MonoBehaviour
{
	public Text textName;

	public Text textPhone;

	public Text textEmail;

	public Text textAddress;

	public GameObject addressContentGO;

	public GameObject addContentGO;

	private Address _address;

	/// <summary>
	/// Set by the owning list, not from the inspector.
	/// </summary>
	[HideInInspector]
	public int index;

	public Action<int> OnItemIndexSelected;

	public Address address
	{
		get
		{
			return _address;
		}
		set
		{
			// There is no null check; a null address throws in UpdateContent.
			_address = value;
			UpdateContent();
		}
	}

	/// <summary>
	/// The index callback runs before the scene change.
	/// </summary>
	public void OnCreatAdressClicked()
	{
		if (OnItemIndexSelected != null)
		{
			OnItemIndexSelected(index);
		}
		Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.ADDRESS_DETAIL_SCENE);
	}

	public void OnEditAdressClicked()
	{
		if (OnItemIndexSelected != null)
		{
			OnItemIndexSelected(index);
		}
		Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.ADDRESS_DETAIL_SCENE);
	}

	private void UpdateContent()
	{
		textName.text = _address.addresseeName;
		textPhone.text = _address.phone;
		textEmail.text = _address.email;
		textAddress.text = _address.address;
		// The two holders are exclusive: exactly one is active for any addressId.
		addressContentGO.SetActive(_address.addressId != -1);
		addContentGO.SetActive(_address.addressId == -1);
	}
}
