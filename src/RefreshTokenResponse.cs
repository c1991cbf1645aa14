/*
 * New access token with its type and expiry, plus a replacement refresh token.
 */
using System;

[Serializable]
public class RefreshTokenResponse : BaseResponse
{
    public string access_token;
    public string token_type;
    public long expires_in;
    public string refresh_token;
}
