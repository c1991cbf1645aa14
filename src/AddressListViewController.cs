/*
 * The address list (AddressListScene): one NewAddressItem per address of the user and a last one to
 * add an address. Editing or adding keeps the row's index in UserManager.addressIndex for the
 * detail screen; tapping a row chooses it. Entered from the backpack's ship or send button, the
 * confirm button orders the checked prizes to the chosen address.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AddressListViewController : BaseViewController
{
    public Transform content;
    public GameObject addressItemGO;
    public Button buttonBack;
    public Button buttonConfirm;

    protected override void Start()
    {
        base.Start();
        buttonBack.onClick.AddListener(() => Singleton<SceneChangeManager>.Instance.BackScene());
        buttonConfirm.onClick.AddListener(AddOrder);
        buttonConfirm.gameObject.SetActive(Singleton<SceneChangeManager>.Instance.lastSceneState == SceneState.BACKPACK_SCENE);
        UpdateContent();
    }

    void UpdateContent()
    {
        List<Address> addresses = UserManager.GetUser().addresses;
        for (int i = 0; i <= addresses.Count; i++)
        {
            NewAddressItem item = Instantiate(addressItemGO).GetComponent<NewAddressItem>();
            item.index = i;
            item.address = i < addresses.Count ? addresses[i] : new Address { addressId = -1 };
            item.OnItemIndexSelected = OnItemIndexSelected;
            item.GetComponent<Button>().onClick.AddListener(() => OnItemIndexSelected(item.index));
            item.transform.SetParent(content, false);
        }
    }

    void OnItemIndexSelected(int index)
    {
        UserManager.addressIndex = index;
    }

    void AddOrder()
    {
        List<long> ids = new List<long>();
        foreach (BackpackProduct product in BackpackManager.GetBackpacks())
        {
            if (product.isCheck)
            {
                ids.Add(product.productId);
            }
        }
        List<Address> addresses = UserManager.GetUser().addresses;
        int addressId = UserManager.addressIndex >= 0 && UserManager.addressIndex < addresses.Count ? addresses[UserManager.addressIndex].addressId : -1;
        BackpackManager.AddOrder(ids, addressId, () =>
        {
            TipManager.Instance().ShowLoading(string.Empty);
        }, (success, error) =>
        {
            TipManager.Instance().DismissLoading();
            TipManager.Instance().showTip(Localizable.GetErrorString(error));
            if (success)
            {
                Singleton<SceneChangeManager>.Instance.BackScene();
            }
        });
    }
}
