/// <summary>
/// Request with a single partner_id property, keyed partner_id by ToDictParas and partner-id by
/// ToJson.
/// </summary>
public class BindPartnerRequest : BaseRequest
{
    public BindPartnerRequest(string partner)
    {
        this.partner_id = partner;
    }

    #region property
    public string partner_id
    {
        get;
        set;
    }
    #endregion
}
