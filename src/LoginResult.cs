public class LoginResult {
	public string user_id;
	public string access_token;
	public string token_type;
	public string refresh_token;
	public int expires_in;
}
