// Stand-in for Unity's assets and built-in components: textures, sprites, materials, audio,
// colliders, Camera, Canvas, CanvasGroup, Animator and the vibration motor. They hold state;
// nothing renders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { Alpha8 }

    public class Texture2D : Texture
    {
        byte[] raw;
        internal int applied;   // uploads so far

        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) { }

        /// <summary>
        /// The bytes are only kept here and reach neither EncodeToPNG nor any pixels, unlike Unity,
        /// which fills the texture with them.
        /// </summary>
        public void LoadRawTextureData(byte[] data) { raw = (byte[])data.Clone(); }

        // A grey PNG of the texture's size (8-bit greyscale), as LoadImage reads it back.
        public byte[] EncodeToPNG()
        {
            var pixels = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(pixels, System.IO.Compression.CompressionLevel.Fastest, true))
            {
                for (int y = 0; y < height; y++) z.Write(new byte[width + 1], 0, width + 1);
            }
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 0, 0, 0, 0 });
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(System.IO.Stream png, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            foreach (uint v in new[] { (uint)data.Length }) png.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
            png.Write(body, 0, body.Length);
            png.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
        }
        /// <summary>
        /// Only counts here, while Unity uploads the texture's changed pixels to the GPU.
        /// </summary>
        public void Apply() { applied++; }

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

        /// <summary>
        /// The rect and pivot are ignored here, while Unity cuts the sprite from that part of the
        /// texture around that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture == null ? "" : texture.name };
        }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string name, Texture value) { textures[name] = value; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour, IDescribed
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, whatever the clip's length or loop, unlike Unity, where
        /// it turns false once a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        string IDescribed.Describe() { return isPlaying ? "[playing " + clip.name + "]" : "[silent]"; }
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any camera is found here, unlike Unity, which gives the first enabled camera tagged
        /// MainCamera.
        /// </summary>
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

    public class Animator : MonoBehaviour
    {
        readonly Dictionary<string, string[]> messages = new Dictionary<string, string[]>();

        // Stand-in for an animation's events: playing the state (or setting the trigger) sends the
        // messages ("Method", "Method:arg", either ending in "@seconds" when the event lies later in
        // the clip) to this object, as the clip's events would. The state "" plays on enable.
        public void Map(string stateOrTrigger, params string[] sends) { messages[stateOrTrigger] = sends; }

        void OnEnable() { Run(""); }

        void Run(string name)
        {
            if (!messages.TryGetValue(name, out string[] sends)) return;
            foreach (string s in sends)
            {
                int at = s.IndexOf('@');
                if (at < 0) Send(s);
                else StartCoroutine(Later(s.Substring(0, at), float.Parse(s.Substring(at + 1), System.Globalization.CultureInfo.InvariantCulture)));
            }
        }

        System.Collections.IEnumerator Later(string send, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Send(send);
        }

        void Send(string s)
        {
            int colon = s.IndexOf(':');
            if (colon < 0) gameObject.SendMessage(s);
            else gameObject.SendMessage(s.Substring(0, colon), s.Substring(colon + 1));
        }

        public void Play(string stateName) { Run(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Run(stateName); }
        public void SetTrigger(string name) { Run(name); }
    }

    // The phone's vibration motor: a line in the log.
    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("[Handheld.Vibrate]"); }
    }
}
