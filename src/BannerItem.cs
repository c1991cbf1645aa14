/*
 * Shows one banner image and caches the downloaded texture on the Banner itself, so a later
 * assignment of the same banner needs no download. A tap opens the banner's link and logs it when
 * tapType is 1.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BannerItem : MonoBehaviour
{
	public RawImage rawImage;

	private Banner _banner;

	public Banner banner
	{
		set
		{
			if (value != null)
			{
				_banner = value;
				UpdateContent();
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void UpdateContent()
	{
		if (_banner.texture != null)
		{
			rawImage.texture = _banner.texture;
			return;
		}
		string fullurl = ConvertHelper.CombineImageUrl(_banner.url, BannerManager.bannerPath);
		// Captures the banner being requested, so a download that finishes after the item was
		// given another banner is dropped instead of overwriting it.
		Banner banner = _banner;
		AsyncImageDownLoadHelper.GetInstance().GetAsyncTexture(fullurl, null, (success, texture) => { if (banner == _banner) OnImageDownloadDone(success, texture); });
	}

	/// <summary>
	/// Any tapType other than 1 makes the tap do nothing.
	/// </summary>
	public void BannerClick()
	{
		if (_banner.tapType == 1)
		{
			Application.OpenURL(_banner.tapContent);
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("BannerLink", _banner.tapContent);
			Singleton<GoogleAnalyticsController>.Instance.LogEvent("Click_banner", dictionary);
		}
	}

	/// <summary>
	/// A failed download leaves the texture uncached, so the next assignment of this banner tries
	/// again.
	/// </summary>
	private void OnImageDownloadDone(bool success, Texture2D texture)
	{
		if (success)
		{
			_banner.texture = texture;
			rawImage.texture = _banner.texture;
		}
	}
}
