/*
 * Debug screen for server hosts. It shows the four hosts held by HostManager. Submit saves the
 * typed values, and the other buttons switch to a preset. After any host change the screen reloads
 * the fields, clears the log and broadcasts CategoryUpdated. The web view button loads the typed
 * URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class HostView : MonoBehaviour
{
	public InputField inputFieldLiveHost;

	public InputField inputFieldGameHost;

	public InputField inputFieldProductHost;

	public InputField inputFieldMemberHost;

	public InputField inputFieldWebviewUrl;

	public Button buttonSumit;

	public Button buttonReview;

	public Button buttonOTE;

	public Button buttonStaging;

	public Button buttonLocal;

	public Button buttonWebview;

	private UiWebView _webView;

	private void Start()
	{
		loadHostInfo();
		buttonReview.onClick.AddListener(Review);
		buttonSumit.onClick.AddListener(Sumit);
		buttonOTE.onClick.AddListener(OTE);
		buttonStaging.onClick.AddListener(Staging);
		buttonLocal.onClick.AddListener(LocalHost);
		buttonWebview.onClick.AddListener(WebView);
	}

	private void loadHostInfo()
	{
		inputFieldLiveHost.text = HostManager.liveHost;
		inputFieldGameHost.text = HostManager.gameHost;
		inputFieldProductHost.text = HostManager.productHost;
		inputFieldMemberHost.text = HostManager.memberHost;
		// The web view URL field is emptied on every reload.
		inputFieldWebviewUrl.text = string.Empty;
	}

	private void Sumit()
	{
		// The fields are reloaded after saving, so they show what HostManager holds afterwards,
		// not what was typed.
		HostManager.SaveHost(inputFieldLiveHost.text, inputFieldGameHost.text, inputFieldProductHost.text, inputFieldMemberHost.text);
		loadHostInfo();
		LogHelper.Clear();
		SimpleBroadcastEvent.CategoryUpdated();
	}

	private void Review()
	{
		// Review, OTE, Staging and LocalHost share the same steps and differ only in the
		// HostManager preset they call.
		HostManager.ChangeToReview();
		loadHostInfo();
		LogHelper.Clear();
		SimpleBroadcastEvent.CategoryUpdated();
	}

	private void OTE()
	{
		HostManager.ChangeToOTE();
		loadHostInfo();
		LogHelper.Clear();
		SimpleBroadcastEvent.CategoryUpdated();
	}

	private void Staging()
	{
		HostManager.ChangeToStaging();
		loadHostInfo();
		LogHelper.Clear();
		SimpleBroadcastEvent.CategoryUpdated();
	}

	private void LocalHost()
	{
		HostManager.ChangeToLocal();
		loadHostInfo();
		LogHelper.Clear();
		SimpleBroadcastEvent.CategoryUpdated();
	}

	private void WebView()
	{
		if (_webView == null)
		{
			// Finds the scene object named UiWebView once and caches it; if none exists,
			// GetComponent on the null result throws.
			_webView = GameObject.Find("UiWebView").GetComponent<UiWebView>();
		}
		// The URL is loaded before the view is shown.
		_webView.LoadUrl(inputFieldWebviewUrl.text);
		_webView.ShowUiWebView();
	}
}
