/*
 * Request carrying backpack item ids and the recipient's name, phone, email and address, whose
 * string properties BaseRequest turns into parameters by reflection.
 */
using System.Collections.Generic;

public class BackpackCreateOrderRequest : BaseRequest
{
    public BackpackCreateOrderRequest(List<long> ids, string name, string phone, string email, string address)
    {
        // The id list becomes a single string through ConvertHelper.ListToStr with a comma
        // separator, so itemIds is a string property like the rest.
        this.itemIds = ConvertHelper.ListToStr(ids, ",");
        this.fullName = name;
        this.phone = phone ;
        this.email = email ;
        this.address = address ;
    }

    #region property
    public string itemIds
    {
        get;
        set;
    }
    public string fullName
    {
        get;
        set;
    }
    public string phone
    {
        get;
        set;
    }
    public string email
    {
        get;
        set;
    }
    public string address
    {
        get;
        set;
    }
    #endregion
}
