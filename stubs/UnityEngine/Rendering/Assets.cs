// Stand-in for UnityEngine render assets (textures, sprites, materials, shaders), not the engine.
using System.Collections.Generic;
namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        Color[] px => pixels ??= new Color[width * height];
        public Texture2D(int w, int h) { width = w; height = h; }
        static Texture2D white;
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null) { white = new Texture2D(4, 4) { name = "UnityWhite" }; for (int i = 0; i < 16; i++) white.px[i] = Color.white; }
                return white;
            }
        }
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, whatever wrapMode says;
        /// Unity clamps or repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) px[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])px.Clone();
        public void SetPixels(Color[] c) { pixels = (Color[])c.Clone(); }
        /// <summary>
        /// Does nothing in this stub; Unity uploads the changed pixels to the GPU here.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int w, int h, int depth) { width = w; height = h; this.depth = depth; }
        public int depth { get; set; }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0),
                                           new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any non-empty name yields a Shader, created once and cached per name, so this stub
            // never reports a missing shader, unlike Unity, where Find returns null for a shader
            // it cannot find.
            if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
        }
        internal static string NameOf(int id) { lock (ids) foreach (var kv in ids) if (kv.Value == id) return kv.Key; return "#" + id; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> v = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source.v) v[kv.Key] = kv.Value;
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        T Get<T>(string n, T d) => v.TryGetValue(n, out var o) && o is T t ? t : d;
        /// <summary>
        /// True only once a value has been set under that name in this stub; Unity answers from the
        /// material's shader, whether or not the property was ever set.
        /// </summary>
        public bool HasProperty(string n) => v.ContainsKey(n);
        public bool HasProperty(int id) => HasProperty(Shader.NameOf(id));
        public void SetColor(string n, Color c) { v[n] = c; }
        public void SetColor(int id, Color c) { SetColor(Shader.NameOf(id), c); }
        public Color GetColor(string n) => Get(n, n == "_Color" ? Color.white : default(Color));
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetFloat(string n, float f) { v[n] = f; }
        public void SetFloat(int id, float f) { SetFloat(Shader.NameOf(id), f); }
        public float GetFloat(string n) => v.TryGetValue(n, out var o) ? o is int i ? i : o is float f ? f : 0f : 0f;
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetInt(string n, int i) { v[n] = (float)i; }
        public void SetInt(int id, int i) { SetInt(Shader.NameOf(id), i); }
        public int GetInt(string n) => (int)GetFloat(n);
        public int GetInt(int id) => GetInt(Shader.NameOf(id));
        public void SetVector(string n, Vector4 x) { v[n] = x; }
        public Vector4 GetVector(string n) => Get(n, default(Vector4));
        public void SetTexture(string n, Texture t) { v[n] = t; }
        public void SetTexture(int id, Texture t) { SetTexture(Shader.NameOf(id), t); }
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureScale(string n, Vector2 s) { v[n + "_ST.scale"] = s; }
        public Vector2 GetTextureScale(string n) => Get(n + "_ST.scale", Vector2.one);
        public void SetTextureOffset(string n, Vector2 s) { v[n + "_ST.offset"] = s; }
        public Vector2 GetTextureOffset(string n) => Get(n + "_ST.offset", Vector2.zero);
        public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.v) v[kv.Key] = kv.Value; }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; } = new Material((Shader)null) { mainTexture = new Texture2D(256, 256) };
        public int fontSize { get; set; }
        public bool dynamic { get; set; } = true;
    }
}
