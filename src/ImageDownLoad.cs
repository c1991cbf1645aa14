/*
 * On Start, asks the shared downloader to load an empty URL into the assigned image's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageDownLoad : MonoBehaviour
{
	public Image image;

	private void Start()
	{
		AsyncImageDownLoadHelper.GetInstance().SetAsyncImage(string.Empty, image.gameObject);
	}

	private void Update()
	{
	}
}
