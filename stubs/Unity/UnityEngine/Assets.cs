// Stand-in for Unity's assets and built-in components: textures, sprites, materials, audio,
// Camera, Canvas, CanvasGroup and Animator. They hold state; nothing renders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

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
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture == null ? "" : texture.name };
        }
    }

    public class Material : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour, IDescribed
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        string IDescribed.Describe() { return isPlaying ? "[playing " + clip.name + "]" : "[silent]"; }
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public class Camera : Behaviour
    {
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, string[]> messages = new Dictionary<string, string[]>();

        // Stand-in for an animation's events: playing the state or setting the trigger sends the
        // messages ("Method" or "Method:arg") to this object, as the clip's events would.
        public void Map(string stateOrTrigger, params string[] sends) { messages[stateOrTrigger] = sends; }

        void Run(string name)
        {
            if (!messages.TryGetValue(name, out string[] sends)) return;
            foreach (string s in sends)
            {
                int colon = s.IndexOf(':');
                if (colon < 0) gameObject.SendMessage(s);
                else gameObject.SendMessage(s.Substring(0, colon), s.Substring(colon + 1));
            }
        }

        public void Play(string stateName) { Run(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Run(stateName); }
        public void SetTrigger(string name) { Run(name); }
    }
}
