/*
 * Builds the address-update request by copying an Address model's fields into its properties, and
 * supplies a key map so that BaseRequest.ToDictParas sends slot_id, full_name and is_default under
 * hyphenated keys.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class UpdateAddressRequest : BaseRequest
{
    public UpdateAddressRequest(Address model)
    {
        this.slot_id = model.addressId;
        this.full_name = model.addresseeName;
        this.phone = model.phone;
        this.address = model.address;
        this.email = model.email;
        this.is_default = model.isDefault;
    }

    public override Dictionary<string, string> GetKeyMap()
    {
        // Fills the map only while it is empty, because Dictionary.Add throws on a key already
        // present; for example slot_id becomes slot-id, while phone keeps its name.
        if (base.GetKeyMap().Keys.Count <= 0)
        {
            base.GetKeyMap().Add("slot_id", "slot-id");
            base.GetKeyMap().Add("full_name", "full-name");
            base.GetKeyMap().Add("is_default", "is-default");
        }
        return base.GetKeyMap();
    }

    #region property
    public int slot_id
    {
        get;
        set;
    }
    public string full_name
    {
        get;
        set;
    }
    public string phone
    {
        get;
        set;
    }
    public string address
    {
        get;
        set;
    }
    public string email
    {
        get;
        set;
    }
    public bool is_default
    {
        get;
        set;
    }
    #endregion
}
