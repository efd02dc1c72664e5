// Stand-in for UnityEngine (Unity engine core): asset objects kept as plain data — textures (size read from PNG/JPEG headers), sprites, shaders, materials (property table) and meshes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        static Texture2D white;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D whiteTexture => white ?? (white = new Texture2D(4, 4) { name = "UnityWhite" });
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
