/*
 * Downloads images (product thumbnails, banners, prize pictures) as textures from a coroutine on a
 * persistent object and keeps the latest ones in a small url -> texture cache. SetAsyncImage puts
 * the picture on the target's RawImage (texture) or Image (sprite); when a list item is reused for
 * another url before the first one arrives, only the latest url is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AsyncImageDownLoadHelper : Singleton<AsyncImageDownLoadHelper>
{
    // 内存中最多缓存的图片数
    private const int MAX_CACHE_COUNT = 64;

    private readonly Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();
    private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
    private readonly List<string> _cacheOrder = new List<string>();

    // 正在下载的url -> 等待结果的回调
    private readonly Dictionary<string, List<Action<bool, Texture2D>>> _pending = new Dictionary<string, List<Action<bool, Texture2D>>>();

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

        Texture2D cached;
        if (_textures.TryGetValue(url, out cached) && cached != null)
        {
            if (done != null)
            {
                done(true, cached);
            }
            return;
        }

        if (loading != null)
        {
            loading();
        }

        List<Action<bool, Texture2D>> waiting;
        if (_pending.TryGetValue(url, out waiting))
        {
            waiting.Add(done);
            return;
        }
        _pending[url] = new List<Action<bool, Texture2D>> { done };
        StartCoroutine(Download(url));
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
                ApplyTexture(fullUrl, texture, target);
            }
        });
    }

    private IEnumerator Download(string url)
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

        bool success = texture != null;
        if (success)
        {
            AddToCache(url, texture);
        }

        List<Action<bool, Texture2D>> waiting;
        if (_pending.TryGetValue(url, out waiting))
        {
            _pending.Remove(url);
            foreach (Action<bool, Texture2D> callback in waiting)
            {
                if (callback != null)
                {
                    callback(success, texture);
                }
            }
        }
    }

    private void ApplyTexture(string url, Texture2D texture, GameObject target)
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
            image.sprite = GetSprite(url, texture);
            return;
        }
        // 目标上没有图片组件时补一个 RawImage
        rawImage = target.AddComponent<RawImage>();
        if (rawImage != null)
        {
            rawImage.texture = texture;
        }
    }

    private Sprite GetSprite(string url, Texture2D texture)
    {
        Sprite sprite;
        if (_sprites.TryGetValue(url, out sprite) && sprite != null)
        {
            return sprite;
        }
        sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        if (_textures.ContainsKey(url))
        {
            _sprites[url] = sprite;
        }
        return sprite;
    }

    private void AddToCache(string url, Texture2D texture)
    {
        if (!_textures.ContainsKey(url))
        {
            _cacheOrder.Add(url);
        }
        _textures[url] = texture;
        _sprites.Remove(url);
        // Oldest out first; a texture still on screen stays where it is.
        while (_cacheOrder.Count > MAX_CACHE_COUNT)
        {
            string oldest = _cacheOrder[0];
            _cacheOrder.RemoveAt(0);
            _textures.Remove(oldest);
            _sprites.Remove(oldest);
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
