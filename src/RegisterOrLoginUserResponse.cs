/*
 * Login result with the user id, access token and type, expiry and refresh token.
 */
using System;

[Serializable]
public class RegisterOrLoginUserResponse : BaseResponse
{
    public string user_id;
    public string access_token;
    public string token_type;
    public long expires_in;
    public string refresh_token;
}
