// Stand-in for UnityEngine (Unity engine core): asset objects kept as plain data — textures (size read from PNG/JPEG headers, kept pixels written as PNG), render textures, sprites, shaders, materials (property table) and meshes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    // Pixels set with SetPixels32 are kept; nothing renders, so ReadPixels and decoded images leave them blank.
    public class Texture2D : Texture
    {
        static Texture2D white;
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        /// <summary>
        /// mipChain and linear are accepted but ignored in this stub, whereas Unity uses them to
        /// build mip levels and to choose linear or sRGB sampling.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        /// <summary>
        /// Unity's whiteTexture holds white pixels, but this one never has pixels set, so
        /// GetPixels32 and EncodeToPNG give all-zero values (transparent black) for it.
        /// </summary>
        public static Texture2D whiteTexture => white ?? (white = new Texture2D(4, 4) { name = "UnityWhite" });

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        // Row by row from the bottom, as Unity keeps them.
        public Color32[] GetPixels32()
        {
            if (pixels == null || pixels.Length != width * height)
                pixels = new Color32[width * height];
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != width * height)
                throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color32[])colors.Clone();
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// depth is ignored in this stub, whereas Unity uses it as the bit count of the depth
        /// buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public static class ImageConversion
    {
        // Reads the size from a PNG or JPEG header; pixels are not decoded. Other data gives Unity's 8x8 error texture.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            if (TryReadSize(data, out var w, out var h))
            {
                tex.width = w;
                tex.height = h;
                return true;
            }
            tex.width = tex.height = 8;
            return false;
        }

        // A PNG of the texture's size, channels and kept pixels (top row first).
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int channels = tex.format == TextureFormat.RGB24 ? 3 : 4;
            var raw = new byte[(tex.width * channels + 1) * tex.height];
            var pixels = tex.GetPixels32();
            for (int y = 0; y < tex.height; y++)
            {
                for (int x = 0; x < tex.width; x++)
                {
                    var c = pixels[(tex.height - 1 - y) * tex.width + x];
                    int at = y * (tex.width * channels + 1) + 1 + x * channels;
                    raw[at] = c.r;
                    raw[at + 1] = c.g;
                    raw[at + 2] = c.b;
                    if (channels == 4)
                        raw[at + 3] = c.a;
                }
            }
            var idat = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionLevel.Fastest, true))
                z.Write(raw, 0, raw.Length);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteInt(header, 0, tex.width);
            WriteInt(header, 4, tex.height);
            header[8] = 8;
            header[9] = (byte)(channels == 3 ? 2 : 6);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void WriteChunk(System.IO.Stream s, string type, byte[] data)
        {
            var chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
                chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(chunk, 8 + data.Length, (int)~crc);
            s.Write(chunk, 0, chunk.Length);
        }

        static bool TryReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null)
                return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return false;
            int i = 2;
            while (i + 3 < d.Length)
            {
                if (d[i] != 0xFF)
                    return false;
                int marker = d[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (frame && i + 8 < d.Length)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                i += 2 + ((d[i + 2] << 8) | d[i + 3]);
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// pivot is dropped here, so the sprite has no pivot to read back, whereas Unity stores it
        /// and exposes it as Sprite.pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        internal readonly HashSet<string> properties = new HashSet<string>();

        // Shaders are plain: a URP shader declares the _BaseColor/_BaseMap pair, any other the built-in _Color/_MainTex pair.
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                bool urp = name.StartsWith("Universal Render Pipeline/");
                shader.properties.Add(urp ? "_BaseColor" : "_Color");
                shader.properties.Add(urp ? "_BaseMap" : "_MainTex");
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader) => this.shader = shader;

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var pair in source.values)
                values[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => values.TryGetValue("_MainTex", out var v) ? v as Texture : null; set => values["_MainTex"] = value; }

        public bool HasProperty(string name) => values.ContainsKey(name) || (shader != null && shader.properties.Contains(name));
        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) && v is Color c ? c : (HasProperty(name) ? Color.white : default(Color));
        internal override Object CloneAsset() => new Material(this);
    }

    // Keeps the vertices, colours and triangles it is given; nothing is uploaded or drawn.
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Color32[] m_Colors32 = new Color32[0];
        int[] m_Triangles = new int[0];

        public int vertexCount => m_Vertices.Length;
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }
        public Color32[] colors32 => (Color32[])m_Colors32.Clone();

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Colors32 = new Color32[0];
            m_Triangles = new int[0];
        }

        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();
        public void SetColors(List<Color32> inColors) => m_Colors32 = inColors.ToArray();
        /// <summary>
        /// submesh is ignored, so each call replaces the one triangle list, whereas Unity keeps a
        /// separate list for each submesh.
        /// </summary>
        public void SetTriangles(List<int> triangles, int submesh) => m_Triangles = triangles.ToArray();

        // UVs, normals and tangents only matter to rendering.
        public void SetUVs(int channel, List<Vector4> uvs)
        {
        }

        public void SetNormals(List<Vector3> inNormals)
        {
        }

        public void SetTangents(List<Vector4> inTangents)
        {
        }

        public void RecalculateBounds()
        {
        }
    }
}
