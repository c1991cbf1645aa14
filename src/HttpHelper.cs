/*
 * The game's HTTP client. Each request runs as a coroutine on a hidden persistent object, so the
 * callback comes back on the main thread with the status code (0 when the server could not be
 * reached) and the response text. access_token, once logged in, goes with every request as a
 * bearer token; POST bodies are UTF-8 JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class HttpHelper
{
    // 登录后的令牌, 每个请求都带上
    public static string access_token = string.Empty;

    private static HttpHelper _instance;

    private HttpRunner _runner;

    /// <summary>
    /// The instance is created on first use, and the hidden runner object is only created once a
    /// request is made.
    /// </summary>
    public static HttpHelper Instance()
    {
        if (_instance == null)
        {
            _instance = new HttpHelper();
        }
        return _instance;
    }

    // GET
    public void RequestUrl(string url, Action<long, string> callback)
    {
        // A GET request is sent with no extra headers and no body.
        RequestUrl(url, null, null, callback, false);
    }

    public void RequestUrl(string url, Dictionary<string, string> headers, string body, Action<long, string> callback, bool isPost)
    {
        // The callback runs later, from the coroutine, after the response has arrived.
        GetRunner().StartCoroutine(Request(url, headers, body, callback, isPost));
    }

    private HttpRunner GetRunner()
    {
        if (_runner == null)
        {
            GameObject go = new GameObject("HttpHelper");
            // DontDestroyOnLoad keeps pending requests running across scene loads. If the object
            // is destroyed anyway, Unity's null check makes _runner compare equal to null, so a
            // new runner is created.
            UnityEngine.Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<HttpRunner>();
        }
        return _runner;
    }

    private IEnumerator Request(string url, Dictionary<string, string> headers, string body, Action<long, string> callback, bool isPost)
    {
        string method = isPost ? "POST" : "GET";
        UnityWebRequest request = CreateRequest(url, method, headers, body);
        // CreateRequest returns null when building the request throws, and this is reported like
        // an unreachable server.
        if (request == null)
        {
            // 地址无效: 当作连不上服务器
            if (callback != null)
            {
                callback(0, string.Empty);
            }
            yield break;
        }

        yield return request.SendWebRequest();

        long code = request.responseCode;
        string text = string.Empty;
        // The text is read before Dispose, because disposing releases the download handler.
        if (request.downloadHandler != null && request.downloadHandler.text != null)
        {
            text = request.downloadHandler.text;
        }
        // The request is disposed before the callback, so an exception thrown in the callback
        // cannot leave the request undisposed.
        request.Dispose();

        LogHelper.Info(string.Format("{0} {1} -> {2}", method, url, code));

        // Error statuses such as 404 or 500 are still passed on with their body text, so callers
        // must check the code themselves.
        if (callback != null)
        {
            callback(code, text);
        }
    }

    private UnityWebRequest CreateRequest(string url, string method, Dictionary<string, string> headers, string body)
    {
        UnityWebRequest request = null;
        try
        {
            request = new UnityWebRequest(url, method);
            request.downloadHandler = new DownloadHandlerBuffer();
            // Only POST requests get a body and a JSON content type; the body passed to a GET is
            // ignored.
            if (method == "POST")
            {
                // A null body is sent as an empty one.
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                request.uploadHandler = new UploadHandlerRaw(bytes);
                request.SetRequestHeader("Content-Type", "application/json");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    // Headers with an empty name or a null value are skipped, so one bad entry
                    // does not fail the whole request.
                    if (!string.IsNullOrEmpty(header.Key) && header.Value != null)
                    {
                        request.SetRequestHeader(header.Key, header.Value);
                    }
                }
            }
            // The token is added after the caller's headers. Before login, the token is empty and
            // no Authorization header is sent.
            if (!string.IsNullOrEmpty(access_token))
            {
                request.SetRequestHeader("Authorization", "Bearer " + access_token);
            }
            return request;
        }
        catch (Exception e)
        {
            // Failures are logged as errors. The partly built request is then disposed so it is
            // not left open.
            LogHelper.Error(string.Format("{0} {1} failed: {2}", method, url, e.Message));
            if (request != null)
            {
                request.Dispose();
            }
            return null;
        }
    }

    // 承载协程的隐藏对象
    private class HttpRunner : MonoBehaviour
    {
    }
}
