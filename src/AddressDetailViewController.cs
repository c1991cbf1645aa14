/*
 * The address detail (AddressDetailScene): edits the address at UserManager.addressIndex, or a new
 * one in the next free slot, with UserManager.UpdateAddress; an empty field's error becomes the
 * tip. The default button makes the saved address the user's default.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddressDetailViewController : BaseViewController
{
    public InputField inputName;
    public InputField inputPhone;
    public InputField inputEmail;
    public InputField inputAddress;
    public Button buttonBack;
    public Button buttonConfirm;
    public Button buttonDefault;

    /// <summary>
    /// Holds the loaded address, or a new one when the index is out of range. After a successful
    /// save it is replaced by the edited copy.
    /// </summary>
    private Address address;

    protected override void Start()
    {
        base.Start();
        buttonBack.onClick.AddListener(() => Singleton<SceneChangeManager>.Instance.BackScene());
        buttonConfirm.onClick.AddListener(Save);
        buttonDefault.onClick.AddListener(SetDefault);

        // An index past the end means a new address. For example, with two addresses the list's
        // add row has index 2, which fails the range check, so the new address gets addressId 2.
        int index = UserManager.addressIndex;
        if (index >= 0 && index < UserManager.GetUser().addresses.Count)
        {
            address = UserManager.GetUser().addresses[index];
            inputName.text = address.addresseeName;
            inputPhone.text = address.phone;
            inputEmail.text = address.email;
            inputAddress.text = address.address;
        }
        else
        {
            address = new Address { addressId = UserManager.GetUser().addresses.Count };
        }
    }

    void Save()
    {
        // A fresh copy is built, so the kept address changes only when the save succeeds;
        // isDefault is carried over unchanged.
        Address edited = new Address
        {
            addressId = address.addressId,
            addresseeName = inputName.text,
            phone = inputPhone.text,
            email = inputEmail.text,
            address = inputAddress.text,
            isDefault = address.isDefault,
        };
        // The returned code covers a check made before any request; the callbacks show loading and
        // then report the result. The result content may be an error code or a string.
        EMErrorCode error = UserManager.UpdateAddress(edited, () =>
        {
            TipManager.Instance().ShowLoading(string.Empty);
        }, (success, content) =>
        {
            TipManager.Instance().DismissLoading();
            if (success)
            {
                address = edited;
                TipManager.Instance().showTip(Localizable.GetString(EMLanguage.settingSuccess));
            }
            else
            {
                TipManager.Instance().showTip(content is EMErrorCode ? Localizable.GetErrorString((EMErrorCode)content) : content as string);
            }
        });
        if (error != EMErrorCode.SUCCESS)
        {
            TipManager.Instance().showTip(Localizable.GetErrorString(error));
        }
    }

    void SetDefault()
    {
        // The default is set by addressId, so on a new, unsaved address it uses the id given from
        // the address count.
        UserManager.SetDefaultAddress(address.addressId, () =>
        {
            TipManager.Instance().ShowLoading(string.Empty);
        }, (success, error) =>
        {
            TipManager.Instance().DismissLoading();
            TipManager.Instance().showTip(success ? Localizable.GetString(EMLanguage.settingSuccess) : error);
        });
    }
}
