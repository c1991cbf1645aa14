using UnityEngine.UI;
using System.Collections;
using UnityEngine;
using System.IO;
using System;

/// <summary>
/// web缓存image
/// </summary>
public class WebCacheImage : Image
{
	public void WC_SetImageWithUrl(string url, string placeholderImage)
	{
		// In Unity's Image, overrideSprite takes precedence over sprite, so it is cleared first;
		// otherwise the sprites set later would not show.
		this.overrideSprite = null;
		SetPlaceHolder(this);
		SetAsyncImage(url, this);
	}

	/// <summary>
	/// 设置异步图片
	/// </summary>
	/// <param name="url"></param>
	private void SetAsyncImage(string url, Image image)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}

		LogHelper.Info(string.Format("图片是否已经缓存 url={0}", url));

		string fileName = CacheHelper.GetString(url);

		if (string.IsNullOrEmpty(fileName))//本地没有缓存的数据
		{
			LogHelper.Info("第一次加载这张图片");
			SetPlaceHolder(image);
			StartCoroutine(DownloadImage(url, image));
		}
		else//本地已有缓存数据
		{
			LogHelper.Info("从缓存中load图片");
			StartCoroutine(LoadLocalImage(fileName, image));
		}
	}

	/// <summary>
	/// 下载图片
	/// </summary>
	/// <param name="url"></param>
	private IEnumerator DownloadImage(string url, Image image)
	{
		string urlBak = url;

		if(!string.IsNullOrEmpty(url) && !url.Contains("http"))
			url = "http://" + url;

		LogHelper.Info(string.Format("DownloadImage url = {0}", url));
		WWW www = new WWW(url);
		yield return www;

		if(www.error != null)
		{
			LogHelper.Info(string.Format(">>>>>>>> DownloadImage error url = {0}", url));
		}
		else 
		{
			/// 存储图像到本地的缓存目录
			Texture2D texture = www.texture;
			//将Texture2D转byte[]
			byte[] bytes = texture.EncodeToPNG();
			Directory.CreateDirectory(path);
			// The file is named by the hash of the URL after any prefix is added. CacheHelper
			// stores that name under the URL as passed in, which is the key SetAsyncImage looks up
			// next time.
			File.WriteAllBytes(path + url.GetHashCode(), bytes);   //将byte[]保持成PNG图片

			CacheHelper.Save(urlBak, url.GetHashCode().ToString());

			LogHelper.Info("图片缓存成功");
			Sprite changeSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
			/// 应用图片
			image.sprite = changeSprite;
		}
		www.Dispose();
	}

	/// <summary>
	/// 加载本地图片
	/// </summary>
	private IEnumerator LoadLocalImage(string fileName, Image image)
	{
		string filePath = "file:///" + path + fileName;
		WWW www = new WWW(filePath);
		yield return www;
		Texture2D texture = www.texture;
		www.Dispose();

		image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
	}

	//用来缓存图片的地方
	private string path
	{
		get{
			return Application.temporaryCachePath+"/ImageCache/";
		}
	}

	/// <summary>
	/// 设置默认图片
	/// </summary>
	private void SetPlaceHolder(Image image)
	{
		LogHelper.Info("设置默认图片");
		// An object named "ImageDetail" gets the whole placeholder sprite. Every other image gets
		// a crop.
		if(image.name.Equals("ImageDetail")){
			image.sprite = (Sprite)Resources.Load("Images/placeholder", typeof(Sprite));
		}else{
			Texture2D texture = ((Sprite)Resources.Load("Images/placeholder", typeof(Sprite))).texture;
			// The crop keeps the middle half of the width and drops the top 30 pixels, since
			// texture rects start at the bottom-left. For example, a 200x100 texture gives x 50,
			// width 100 and height 70.
			image.sprite = Sprite.Create(texture, new Rect(texture.width/4,0,texture.width/2,texture.height-30), new Vector2(0, 0));
		}
	}
}
