// Stand-in for Unity's assets and renderers: sprites, textures, text assets, sprite renderers,
// animators (stored only), audio (prints the sound played) and immediate-mode GUI (draws nothing).
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class HideInInspector : System.Attribute { }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture : Object { }

    public enum TextureFormat { RGB24 }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) { }
    }

    public class Texture2D : Texture
    {
        readonly int width, height;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The body is empty, so no pixels are copied. Unity's ReadPixels copies the active render
        /// target into the texture, so a PNG encoded after this call stays blank here.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        // A real PNG of the texture's size; its pixels are blank, as nothing is rendered here.
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            MemoryStream header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++) zlib.Write(row);
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(Stream s, int v)
        {
            s.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            WriteInt(s, data.Length);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public bool enabled = true;
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only logs the object's name through Debug.Log. Unity's Play starts the source's audio
        /// clip.
        /// </summary>
        public void Play() { Debug.Log("Sound: " + name); }
    }

    public static class GUI
    {
        public static Color color;
        public static int depth;

        public static void DrawTexture(Rect position, Texture image) { }
    }
}
