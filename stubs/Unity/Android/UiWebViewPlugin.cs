// Stand-in for the Android web-view plugin (com.uiwebview.UiWebViewPlugin). Showing the view fetches
// the page through UNITY_SERVER; a page that answers {"callback": name, "message": text} sends that
// callback to the game object, as the page's script would through the plugin's bridge; any other
// page stays open and is printed. Submit posts the shown page's form fields to the same page, whose
// answer is handled the same way. Closing or destroying the view, or the phone's back button on it
// (Back), tells the game object "Destroy".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    [JavaClass("com.uiwebview.UiWebViewPlugin")]
    public class UiWebViewPlugin
    {
        static readonly HttpClient client = new HttpClient();
        static UiWebViewPlugin shown;

        static UiWebViewPlugin() { Host.Resetting += () => { shown = null; Page = null; }; }

        // The page on the screen, or null.
        public static string Showing { get { return shown?.url; } }

        // The text of the last page that stayed open (a form, or its answer), or null while one loads.
        public static string Page { get; private set; }

        // What the phone's back button does while a web view is shown.
        public static void Back() { shown?.UIWebViewClose(); }

        readonly HashSet<string> messageNames = new HashSet<string>();
        string objectName, url;

        public void UIWebViewInit(string objectName, string url)
        {
            this.objectName = objectName;
            this.url = url;
        }

        public void UIWebViewShowWebView()
        {
            Console.WriteLine("[web view] " + url);
            shown = this;
            string target = UnityWebRequest.Redirect(url);
            Load(() => client.GetAsync(target));
        }

        // The player fills the shown page's form ("name=value" each) and sends it, as the page's script posts it.
        public static void Submit(params string[] fields)
        {
            if (shown == null) return;
            Console.WriteLine("[web view] submit " + string.Join(" ", fields));
            var form = new FormUrlEncodedContent(fields.Select(f => f.Split('=', 2)).Select(p => new KeyValuePair<string, string>(p[0], p.Length > 1 ? p[1] : "")));
            string target = UnityWebRequest.Redirect(shown.url);
            shown.Load(() => client.PostAsync(target, form));
        }

        void Load(Func<Task<HttpResponseMessage>> request)
        {
            Page = null;
            Task.Run(async () =>
            {
                string text = "";
                try
                {
                    text = await (await request()).Content.ReadAsStringAsync();
                    using (JsonDocument page = JsonDocument.Parse(text))
                    {
                        string callback = page.RootElement.GetProperty("callback").GetString();
                        string message = page.RootElement.TryGetProperty("message", out JsonElement m) ? m.GetRawText() : "";
                        if (m.ValueKind == JsonValueKind.String) message = m.GetString();
                        Host.Post(() =>
                        {
                            if (messageNames.Contains(callback)) GameObject.Find(objectName)?.SendMessage(callback, message);
                        });
                    }
                }
                catch (Exception)
                {
                    // A page with no callback leaves the view open, as a page the player reads.
                    Page = Regex.Replace(text, "(\\s*<[^>]*>\\s*)+", " ").Trim();
                    Console.WriteLine("[web view] page: " + Page);
                }
            });
        }

        public void UIWebViewEvaluateJS(string js) { Console.WriteLine("[web view] js: " + js); }
        public void UIWebViewAddScriptMessageName(string objectName, string name) { messageNames.Add(name); }
        public void UIWebViewDestroy() { Closed("destroyed"); }
        public void UIWebViewClose() { Closed("closed"); }

        void Closed(string how)
        {
            Console.WriteLine("[web view] " + how);
            if (shown == this) shown = null;
            AndroidJavaObject.UnitySendMessage(objectName, "Destroy", "");
        }
    }
}
