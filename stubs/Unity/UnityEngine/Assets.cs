// Stand-in for Unity's assets and built-in components: textures, sprites, materials, audio,
// Camera, Canvas, CanvasGroup, Animator and 2D colliders. They hold state; nothing renders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, RGB24 = 3, Alpha8 = 1, R8 = 63 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        public byte[] rawData;

        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        // Reads the size from PNG or JPEG data, as the decoder would.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 8 < data.Length;)
            {
                byte marker = data[i + 1];
                int length = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        public void LoadRawTextureData(byte[] data) { rawData = data; }
        public void LoadRawTextureData(IntPtr data, int size) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = w; height = h; return true; }
        public void SetPixels(Color[] colors) { }
        public Color[] GetPixels() { return new Color[width * height]; }
        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader;
        public Color color = Color.white;

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1f;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public RenderMode renderMode;
        public int sortingOrder;
        public bool overrideSorting;
        public float scaleFactor = 1f;
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, string[]> messages = new Dictionary<string, string[]>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1f;
        public string lastPlayed;

        // Stand-in for an animation's events: playing the state or setting the trigger sends the
        // messages ("Method" or "Method:arg") to this object, as the clip's events would.
        public void Map(string stateOrTrigger, params string[] sends) { messages[stateOrTrigger] = sends; }

        void Run(string name)
        {
            lastPlayed = name;
            if (!messages.TryGetValue(name, out string[] sends)) return;
            foreach (string s in sends)
            {
                int colon = s.IndexOf(':');
                if (colon < 0) gameObject.SendMessage(s);
                else gameObject.SendMessage(s.Substring(0, colon), s.Substring(colon + 1));
            }
        }

        public void Play(string stateName) { Run(stateName); }
        public void Play(string stateName, int layer) { Run(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Run(stateName); }
        public void SetTrigger(string name) { Run(name); }
        public void ResetTrigger(string name) { }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void Rebind() { }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
    }
}
