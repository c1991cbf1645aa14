// Stand-in for the Facebook SDK for Unity (Facebook.Unity) and its example menus' MenuBase and
// LogView: a sign-in service, answered at once by a plain stand-in that prints what it is asked.
// MenuBase draws its buttons through the engine's GUI, so a host presses one by its label; the
// screen shows a menu's buttons, status and last result.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string RawResult { get; }
    }

    public interface IAccessTokenRefreshResult : IResult { }
    public interface IAppLinkResult : IResult { }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    class Result : IAccessTokenRefreshResult, IAppLinkResult
    {
        public string RawResult { get; set; }
    }

    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
    }

    public static class AppEventParameterName
    {
        public const string Description = "fb_description";
    }

    public static class Constants
    {
        /// <summary>
        /// Fixed to true here, unlike the SDK, where it is true only on mobile platforms.
        /// </summary>
        public static bool IsMobile { get { return true; } }
    }

    public static class FB
    {
        /// <summary>
        /// A fixed placeholder here, unlike the SDK, which gives the app id set in its Facebook
        /// settings.
        /// </summary>
        public static string AppId { get { return "YOUR_FACEBOOK_APP_ID"; } }

        static void Answer<T>(FacebookDelegate<T> callback, string raw) where T : IResult
        {
            Console.WriteLine("[facebook] " + raw);
            callback?.Invoke((T)(IResult)new Result { RawResult = raw });
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Console.WriteLine("[facebook] app event " + logEvent + " " + string.Join(", ", (parameters ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value)));
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) { Answer(callback, "{\"url\":\"\",\"did_complete\":true}"); }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null) { Answer(callback, "{\"error\":\"not logged in\"}"); }
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null) { Answer(callback, "{\"url\":\"\",\"did_complete\":true}"); }
        }
    }
}

namespace Facebook.Unity.Example
{
    public static class LogView
    {
        static readonly List<string> log = new List<string>();
        internal static string Last { get { return log.LastOrDefault(); } }

        public static void AddLog(string line)
        {
            Console.WriteLine("[facebook log] " + line);
            log.Add(line);
        }
    }

    public abstract class MenuBase : MonoBehaviour, IDescribed
    {
        readonly List<string> buttons = new List<string>();

        protected string Status { get; set; }

        protected abstract void GetGui();

        void OnGUI()
        {
            buttons.Clear();
            GetGui();
        }

        protected bool Button(string label)
        {
            buttons.Add(label);
            return GUI.Button(new Rect(0, 0, 0, 0), label);
        }

        protected void HandleResult(IResult result)
        {
            LogView.AddLog(result == null ? "Null Response" : result.RawResult);
        }

        string IDescribed.Describe()
        {
            return string.Join(" ", buttons.Select(b => "[" + b + "]")) + (Status == null ? "" : " \"" + Status + "\"") + (LogView.Last == null ? "" : " log: " + LogView.Last);
        }
    }
}
