/*
 * Runs the test screen. Login posts a fixed demo udid to the membership service and copies the
 * returned access token into the bearer field. OnClick then passes the amount, product number and
 * that token to Braintree.DropIn. The overlay shows while either request is pending. It is hidden
 * when WebLogin finishes or when braintree_callback puts the payment result into sdk_result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class CanvasScript : MonoBehaviour {
	public InputField bearer;
	public InputField product_id;
	public InputField amount;
	public GameObject overlay;
	public Text sdk_result;

	// Use this for initialization
	public void Start () {
		product_id.text = "1";
		amount.text = "10";
	}

	public void DisplayOVerlay()
	{
		overlay.SetActive (true);
	}

	public void HideOverlay()
	{
		overlay.SetActive (false);
	}

	/* 下面兩個button的動作*/
	public void OnClick()
	{
		float fAmount = 10f;
		// On failure TryParse writes 0 over the starting 10 (and 1 for the product), so empty or
		// non-numeric text such as "abc" sends 0.
		float.TryParse(amount.text, out fAmount);

		int iProductID = 1;
		int.TryParse(product_id.text, out iProductID);

		overlay.SetActive (true);
		//傳入預計付款的金額，商品ID，bearer(token)，回來的結果會在braintree_callback這個method中
		Braintree.getInstance ().DropIn (fAmount, iProductID, bearer.text, braintree_callback);
	}

	public void braintree_callback(string result)
	{
		sdk_result.text = result;
		// Braintree calls this with the plugin's result, and hiding the overlay here ends the wait
		// begun in OnClick.
		overlay.SetActive (false);
	}

	/*用來取得登入ID bearer (Token)假裝用戶填寫帳號密碼取得bearer*/
	public void Login()
	{
		overlay.SetActive (true);
		StartCoroutine (WebLogin ());
	}

	IEnumerator WebLogin()
	{


		WWWForm form = new WWWForm ();
		form.AddField ("udid", "u-sample-user");

		string raw = "{\"udid\":\"u-sample-user\"}";
		byte[] jsonRaw = System.Text.Encoding.UTF8.GetBytes(raw);
		UploadHandlerRaw uploader = new UploadHandlerRaw(jsonRaw);
		uploader.contentType = "application/json; charset=utf-8";

		//your web service url
		using (UnityWebRequest www = UnityWebRequest.Post ("https://membership.api.example/public/v1/loginUser","PUT")) {
			// Replaces the upload handler that Post created, so the JSON udid body is what gets
			// sent.
			www.uploadHandler = uploader;
			Debug.Log("connecting to...https://membership.api.example/public/v1/loginUser");
			www.SetRequestHeader("Content-Type", "application/json");
			www.SetRequestHeader("app-id", "YOUR_APP_ID");
			www.SetRequestHeader ("app-version", "1.0");
			yield return www.Send();

			if(www.isNetworkError || www.isHttpError) {
				Debug.Log(www.error);
				overlay.SetActive (false);
			}
			else {
				Debug.Log(www.downloadHandler.text);

				// Only access_token is used; it is copied into the bearer field that OnClick later
				// sends.
				LoginResult loginResult = JsonUtility.FromJson<LoginResult> (www.downloadHandler.text);
				bearer.text = loginResult.access_token;
				overlay.SetActive (false);
			}
		}
	}

	/*用來幫WebRequest包裝request內容*/
	UploadHandlerRaw CreateJsonUploadHandler(object data)
	{
		// Null data yields no handler; otherwise the object is turned into JSON with JsonUtility
		// and sent as UTF-8.
		if (data == null)
		{
			return null;
		}

		var bodyRaw = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
		var uploader = new UploadHandlerRaw(bodyRaw);
		uploader.contentType = "application/json; charset=utf-8";

		return uploader;
	}
}
