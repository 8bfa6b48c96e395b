// Stand-in for UnityEngine.Resources and TextAsset, not the engine. Reads files under Application.dataPath/Resources
// (.txt/.bytes/.json/.csv/.xml become TextAssets); a host or test may Register(path, obj) engine assets such as prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] s_textExt = { ".txt", ".bytes", ".json", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, TextAsset> s_files = new Dictionary<string, TextAsset>();

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }
        static string Norm(string p) { return (p ?? "").Replace('\\', '/').Trim('/'); }

        public static void Register(string path, Object asset)
        {
            path = Norm(path);
            if (asset is GameObject go) EngineHost.MakeAsset(go);
            if (asset is Object o && string.IsNullOrEmpty(o.name)) o.name = Path.GetFileName(path);
            s_registered[path] = asset;
        }
        internal static void Reset() { s_registered.Clear(); s_files.Clear(); }

        static Object Match(Object o, Type type)
        {
            if (o == null) return null;
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static TextAsset FileAsset(string path, string file)
        {
            if (s_files.TryGetValue(file, out var ta)) return ta;
            ta = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            return s_files[file] = ta;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            if (s_registered.TryGetValue(path, out var o)) return Match(o, systemTypeInstance);
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in s_textExt)
            {
                var f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return FileAsset(path, f);
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            var res = new List<Object>();
            foreach (var kv in s_registered)
                if (path == "" || kv.Key == path || kv.Key.StartsWith(path + "/"))
                {
                    var m = Match(kv.Value, systemTypeInstance);
                    if (m != null) res.Add(m);
                }
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                var dir = Path.Combine(Root, path);
                if (Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                        if (s_textExt.Contains(Path.GetExtension(f).ToLowerInvariant())) res.Add(FileAsset(path, f));
            }
            return res.ToArray();
        }

        /// <summary>
        /// This completes at once and frees nothing, unlike Unity, which unloads assets that are no
        /// longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        /// <summary>
        /// The body is empty, so the asset stays loaded and usable. Unity frees its memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
