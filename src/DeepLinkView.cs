/*
 * Listens for Android links. Start initializes the provider and subscribes, and resuming from
 * pause polls it again. A received URL's text after "partnerId=" becomes the partner id. If the
 * app has already launched, popups close and the home scene loads.
 */
using UnityEngine;

public class DeepLinkView : MonoBehaviour
{
	public DeepLinkView()
	{
	}

	private void Start()
	{
		AndroidLinkProvider.getAndroidLinkProvider().Initialize();
		AndroidLinkProvider.getAndroidLinkProvider().LinkReceived += Handle_LinkReceived;
	}

	private void Update()
	{
	}

	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			AndroidLinkProvider.getAndroidLinkProvider().PollInfoAfterPause();
		}
	}

	private void Handle_LinkReceived(string url)
	{
		UnityEngine.Debug.Log("Handle_LinkReceived : " + url);
		SavePartnerId(url);
	}

	private static void SavePartnerId(string partnerUrl)
	{
		ProductManager.partnerId = StringHelper.SubToEndString(partnerUrl, "partnerId=", isContains: false, isIgnoreCase: false);
		if (!UserManager.hasLogin)
		{
			// Only logged-out users get the grouping list flagged for refresh.
			ProductManager.needRefreshGroupingList = true;
		}
		if (Singleton<SceneChangeManager>.Instance.alreadyLaunch)
		{
			// Popups close before the scene change.
			SimpleBroadcastEvent.PopupClose(true);
			Singleton<SceneChangeManager>.Instance.ChangeScene(SceneState.HOME_SCENE);
		}
	}
}
