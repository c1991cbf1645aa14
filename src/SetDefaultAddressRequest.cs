/// <summary>
/// Request with one int slot_id, which BaseRequest.ToJson writes unquoted under the key slot-id.
/// </summary>
public class SetDefaultAddressRequest : BaseRequest
{
    public SetDefaultAddressRequest(int id)
    {
        this.slot_id = id;
    }

    #region property
    public int slot_id
    {
        get;
        set;
    }
    #endregion
}
