/// <summary>
/// Request whose acc_ref is accRef when that is non-empty and the device udid otherwise; for
/// example accRef null and udid "abc" give acc_ref "abc". partner_id defaults to an empty string.
/// </summary>
public class RegisterOrLoginUserRequest : BaseRequest
{
    public RegisterOrLoginUserRequest(string udid, string accRef, string partner = "")
    {
        if (string.IsNullOrEmpty(accRef))
        {
            this.acc_ref = udid;
        }
        else
        {
            this.acc_ref = accRef;
        }
        this.partner_id = partner;
    }

    #region property
    public string acc_ref
    {
        get;
        set;
    }
    public string partner_id
    {
        get;
        set;
    }
    #endregion
}
