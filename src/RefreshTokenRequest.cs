/// <summary>
/// Request with a single refresh_token property, which BaseRequest.ToJson writes under the key
/// refresh-token.
/// </summary>
public class RefreshTokenRequest : BaseRequest
{
    public RefreshTokenRequest(string token)
    {
        this.refresh_token = token;
    }

    #region property
    public string refresh_token
    {
        get;
        set;
    }
    #endregion
}
