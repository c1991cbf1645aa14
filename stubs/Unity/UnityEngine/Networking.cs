// Stand-in for UnityEngine.Networking: UnityWebRequest does real HTTP with HttpClient. When the
// setting UNITY_SERVER is set (e.g. http://127.0.0.1:5080), every request goes to that server,
// path and query kept. Results are handed back on the main thread, in a later frame.
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        /// <summary>
        /// Unity's UnityWebRequest has no timeout by default. Here every request shares one
        /// HttpClient that gives up after 15 seconds, and a request that times out ends as a
        /// ConnectionError.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        static int inFlight;

        // Requests sent and not yet answered, for the host to know when a screen has settled.
        public static int InFlight { get { return inFlight; } }

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url;
        public string method = kHttpVerbGET;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string url, string postData)
        {
            return new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)));
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        // The address actually asked: the game's URL, moved to UNITY_SERVER when it is set.
        public static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("UNITY_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            var original = new Uri(url.Contains("://") ? url : "http://" + url);
            return server.TrimEnd('/') + original.PathAndQuery;
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        /// <summary>
        /// Unity throws if a request is sent a second time. This stub builds and sends a fresh HTTP
        /// message on each call instead.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest() { return Start(new UnityWebRequestAsyncOperation()); }

        internal UnityWebRequestAsyncOperation Start(UnityWebRequestAsyncOperation op)
        {
            op.webRequest = this;
            var message = new HttpRequestMessage(new HttpMethod(method), Redirect(url));
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && message.Content != null)
                {
                    message.Content.Headers.Remove("Content-Type");
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            System.Threading.Interlocked.Increment(ref inFlight);
            Task.Run(async () =>
            {
                long code = 0;
                byte[] body = null;
                bool failed = false;
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message))
                    {
                        code = (long)response.StatusCode;
                        body = await response.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (Exception)
                {
                    failed = true;
                }
                Host.Post(() =>
                {
                    responseCode = code;
                    if (failed)
                    {
                        error = "Cannot connect to destination host";
                        result = Result.ConnectionError;
                    }
                    else
                    {
                        result = code >= 400 ? Result.ProtocolError : Result.Success;
                        error = code >= 400 ? "HTTP/1.1 " + code : null;
                        // Unity passes the response body to the download handler for 4xx and 5xx
                        // answers too. Here the body is passed only on success, so after a
                        // ProtocolError downloadHandler.data stays null.
                        downloadHandler?.Receive(body);
                    }
                    isDone = true;
                    op.isDone = true;
                });
                System.Threading.Interlocked.Decrement(ref inFlight);
            });
            return op;
        }

        /// <summary>
        /// Unity's Dispose frees the request and aborts it if it is still running. This one does
        /// nothing, so a request in flight still completes.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType;
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
        public bool isDone { get; private set; }
        internal virtual void Receive(byte[] body) { data = body; isDone = true; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored here, while Unity uses it to decide whether the texture's
        /// pixels can be read.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            var t = new Texture2D(2, 2);
            texture = t.LoadImage(body) ? t : null;
        }

        public static Texture2D GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerTexture)?.texture; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null); }
        /// <summary>
        /// nonReadable is dropped, unlike Unity, which uses it to make the texture unreadable.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return GetTexture(uri); }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    // The old download object: a web address through UnityWebRequest, or a file:// path read at once.
    public class WWW : UnityWebRequestAsyncOperation, IDisposable
    {
        readonly byte[] fileBytes;
        readonly string fileError;

        public WWW(string url)
        {
            if (url.StartsWith("file://"))
            {
                try
                {
                    fileBytes = File.ReadAllBytes(url.Substring("file://".Length));
                }
                catch (Exception e)
                {
                    fileError = e.Message;
                }
                isDone = true;
                return;
            }
            UnityWebRequest.Get(url).Start(this);
        }

        public string error { get { return webRequest == null ? fileError : webRequest.error; } }
        public byte[] bytes { get { return webRequest == null ? fileBytes : webRequest.downloadHandler.data; } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public void Dispose() { webRequest?.Dispose(); }
    }
}
