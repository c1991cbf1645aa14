/*
 * Downloads images (product thumbnails, banners, prize pictures) as textures from a coroutine on a
 * persistent object. SetAsyncImage puts the picture on the target's RawImage (texture) or Image
 * (sprite); when a list item is reused for another url before the first one arrives, only the
 * latest url is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AsyncImageDownLoadHelper : Singleton<AsyncImageDownLoadHelper>
{
    // 每个目标最后一次要显示的url
    private readonly Dictionary<GameObject, string> _targetUrls = new Dictionary<GameObject, string>();

    public static AsyncImageDownLoadHelper GetInstance()
    {
        return Instance;
    }

    // loading may be null; done gets (false, null) when the image cannot be had
    public void GetAsyncTexture(string url, Action loading, Action<bool, Texture2D> done)
    {
        if (string.IsNullOrEmpty(url))
        {
            if (done != null)
            {
                done(false, null);
            }
            return;
        }
        url = NormalizeUrl(url);
        if (loading != null)
        {
            loading();
        }
        StartCoroutine(Download(url, done));
    }

    public void SetAsyncImage(string url, GameObject target)
    {
        SetAsyncImage(url, target, 0);
    }

    // The int is passed by the prize detail popup (0); the picture is set the same way.
    public void SetAsyncImage(string url, GameObject target, int type)
    {
        if (target == null || string.IsNullOrEmpty(url))
        {
            return;
        }
        string fullUrl = NormalizeUrl(url);
        _targetUrls[target] = fullUrl;
        GetAsyncTexture(fullUrl, null, (success, texture) =>
        {
            string latest;
            if (!_targetUrls.TryGetValue(target, out latest) || latest != fullUrl)
            {
                return;
            }
            _targetUrls.Remove(target);
            if (success && target != null)
            {
                ApplyTexture(texture, target);
            }
        });
    }

    private IEnumerator Download(string url, Action<bool, Texture2D> done)
    {
        UnityWebRequest request = null;
        try
        {
            request = UnityWebRequestTexture.GetTexture(url);
        }
        catch (Exception e)
        {
            LogHelper.Info(string.Format("image url error {0}: {1}", url, e.Message));
        }

        Texture2D texture = null;
        if (request != null)
        {
            yield return request.SendWebRequest();

            long code = request.responseCode;
            if (code >= 200 && code < 300)
            {
                try
                {
                    texture = DownloadHandlerTexture.GetContent(request);
                }
                catch (Exception e)
                {
                    LogHelper.Info(string.Format("image decode error {0}: {1}", url, e.Message));
                }
            }
            else
            {
                LogHelper.Info(string.Format("image download failed {0} -> {1}", url, code));
            }
            request.Dispose();
        }

        if (done != null)
        {
            done(texture != null, texture);
        }
    }

    private void ApplyTexture(Texture2D texture, GameObject target)
    {
        RawImage rawImage = target.GetComponent<RawImage>();
        if (rawImage != null)
        {
            rawImage.texture = texture;
            return;
        }
        Image image = target.GetComponent<Image>();
        if (image != null)
        {
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }

    // Server paths without a scheme are fetched over http, as RequestUrls does for the APIs.
    private static string NormalizeUrl(string url)
    {
        string lower = url.ToLowerInvariant();
        if (lower.StartsWith("http://") || lower.StartsWith("https://") || lower.StartsWith("file://"))
        {
            return url;
        }
        return "http://" + url.TrimStart('/');
    }
}
