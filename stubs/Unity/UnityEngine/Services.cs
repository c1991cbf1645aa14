// Stand-in for Unity's static services: Time, Application, SystemInfo, Debug, PlayerPrefs (a JSON
// file, UNITY_PREFS), Screen, Input, ScreenCapture, Resources (Host.Prefabs) and the attributes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = new Stopwatch();
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Every frame counts as exactly 1/60 s here, whatever real time passed, whereas Unity
        /// measures each frame. Time.time therefore grows by 1/60 per Advance.
        /// </summary>
        public static float unscaledDeltaTime { get { return 1f / 60f; } }
        public static float deltaTime { get { return unscaledDeltaTime; } }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            time = 0;
            frameCount = 0;
            clock.Restart();
        }

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string version { get { return Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0"; } }
        public static bool isPlaying { get { return true; } }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            // Unity opens the address; this stub only records it in OpenedUrls and prints it.
            OpenedUrls.Add(url);
            Console.WriteLine("[Application.OpenURL] " + url);
        }

        public static void Quit()
        {
            Console.WriteLine("[Application.Quit]");
            // Unity closes the player here, while this stub only sets Host.QuitRequested and
            // returns.
            Host.QuitRequested = true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Unity derives this from the device. Here a random id is made on first use and
                // kept in PlayerPrefs, so deleting that key or the prefs file yields a new one.
                string id = PlayerPrefs.GetString("SystemInfo.deviceUniqueIdentifier", "");
                if (id.Length == 0)
                {
                    id = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString("SystemInfo.deviceUniqueIdentifier", id);
                    PlayerPrefs.Save();
                }
                return id;
            }
        }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogError(object message)
        {
            lock (Host.Errors) Host.Errors.Add(message?.ToString());
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception e) { LogError(e.ToString()); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        public static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("UNITY_PREFS")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "clawgame", "prefs.json");
            }
        }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1080 by 1920 here instead of the real display's.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static int sleepTimeout;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // No finger rests on the screen between the host's taps and drags.
    public static class Input
    {
        public static bool multiTouchEnabled = true;
        public static int touchCount { get { return 0; } }
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// Unity captures the rendered frame; this returns a new screen-sized texture without
        /// capturing anything.
        /// </summary>
        public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D(Screen.width, Screen.height) { name = "Screenshot" }; }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Host.Assets.TryGetValue(path, out Object asset) ? asset : Host.Template(path); }
        /// <summary>
        /// The type is ignored, unlike Unity, which loads only an asset of that type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) { return Load(path); }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Host.Prefabs.Keys.Concat(Host.Assets.Keys).Where(k => k.StartsWith(path + "/")).Select(k => Load(k)).OfType<T>().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    // Unity's JSON for plain objects: public fields, handed on to the framework's JSON.
    public static class JsonUtility
    {
        /// <summary>
        /// Unity's JsonUtility handles only serialized fields. System.Text.Json also reads and
        /// writes public properties.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
    }

    public class WWWForm
    {
        readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
    }

    public class Logger { }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
