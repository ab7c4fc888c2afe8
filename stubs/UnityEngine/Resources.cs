// Stand-in for the Unity engine (not the real engine): Resources read the Resources folder beside the assembly;
// prefabs are JSON files in the stand-in's own format (see the README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>
        /// All loads read this one folder, whereas Unity merges every folder named Resources in the
        /// project.
        /// </summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        static readonly string[] AnyExtensions = { ".prefab", ".png", ".wav", ".json", ".txt" };

        static string[] ExtensionsFor(Type t)
        {
            if (t == typeof(GameObject)) return new[] { ".prefab" };
            // Only PNG files load as sprites here, while Unity also imports other image formats
            // such as JPEG.
            if (t == typeof(Sprite)) return new[] { ".png" };
            if (t == typeof(AudioClip)) return new[] { ".wav" };
            // Only .json and .txt files load as text here; Unity also makes TextAssets from
            // .bytes, .csv, .xml and other text files.
            if (t == typeof(TextAsset)) return new[] { ".json", ".txt" };
            return AnyExtensions;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            foreach (var ext in ExtensionsFor(type))
            {
                var file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return LoadFile(file, path);
            }
            return null;
        }

        /// <summary>The folder's files of that kind and those of its subfolders, in name order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path.TrimEnd('/'));
            if (!Directory.Exists(dir)) return new T[0];
            var exts = ExtensionsFor(typeof(T));
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => exts.Contains(Path.GetExtension(f)))
                .OrderBy(f => Path.GetRelativePath(dir, f), StringComparer.Ordinal)
                .Select(f => LoadFile(f, Path.GetRelativePath(Root, f)[..^Path.GetExtension(f).Length].Replace('\\', '/')))
                .OfType<T>().ToArray();
        }

        static Object LoadFile(string file, string path)
        {
            if (_cache.TryGetValue(file, out var cached)) return cached;
            Object asset;
            switch (Path.GetExtension(file))
            {
                case ".png": asset = Sprite.FromPng(file, path); break;
                case ".wav": asset = AudioClip.FromWav(file); break;
                case ".prefab": asset = Prefab.Build(File.ReadAllText(file), Path.GetFileNameWithoutExtension(file)); break;
                default: asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) }; break;
            }
            _cache[file] = asset;
            return asset;
        }

        internal static JsonElement ReadJson(string path, string extension)
        {
            var file = Path.Combine(Root, path + extension);
            if (!File.Exists(file)) throw new FileNotFoundException("No " + extension + " resource at " + path);
            return JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement;
        }
    }

    /// <summary>Builds a prefab template (not in the scene, no Awake) from its JSON; Instantiate copies it.</summary>
    static class Prefab
    {
        internal static GameObject Build(string json, string defaultName)
        {
            var root = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement;
            var previous = Engine.BuildingAsset;
            Engine.BuildingAsset = true;
            try
            {
                var links = new List<Action>();
                var go = BuildNode(root, null, defaultName, links);
                foreach (var link in links) link();
                return go;
            }
            finally
            {
                Engine.BuildingAsset = previous;
            }
        }

        static GameObject BuildNode(JsonElement node, Transform parent, string defaultName, List<Action> links)
        {
            var go = new GameObject(node.TryGetProperty("name", out var n) ? n.GetString() : defaultName);
            if (parent != null) go.transform.SetParent(parent, false);
            if (node.TryGetProperty("position", out var p)) go.transform.localPosition = (Vector3)Convert(p, typeof(Vector3));
            if (node.TryGetProperty("scale", out var s)) go.transform.localScale = (Vector3)Convert(s, typeof(Vector3));
            if (node.TryGetProperty("components", out var components))
            {
                var used = new HashSet<Component>();
                foreach (var entry in components.EnumerateArray())
                {
                    var typeName = entry.GetProperty("type").GetString();
                    var type = FindType(typeName) ?? throw new InvalidOperationException("Unknown component type " + typeName);
                    var c = go.Components.FirstOrDefault(x => x.GetType() == type && !used.Contains(x)) ?? go.AddComponent(type);
                    used.Add(c);
                    foreach (var prop in entry.EnumerateObject())
                    {
                        if (prop.Name != "type") SetMember(c, prop.Name, prop.Value, links);
                    }
                }
            }
            if (node.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray()) BuildNode(child, go.transform, "child", links);
            }
            return go;
        }

        internal static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

        /// <summary>A string for a field of a component type names a child (path) of the holding object, linked once
        /// the whole prefab is built.</summary>
        static void SetMember(Component target, string name, JsonElement value, List<Action> links)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = t.GetField(name, flags);
                if (f != null && typeof(Component).IsAssignableFrom(f.FieldType) && value.ValueKind == JsonValueKind.String)
                {
                    var childPath = value.GetString();
                    links.Add(() => f.SetValue(target, (target.transform.Find(childPath)
                        ?? throw new InvalidOperationException("No child " + childPath + " for " + name)).GetComponent(f.FieldType)));
                    return;
                }
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
                var p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return; }
            }
            throw new InvalidOperationException("No field " + name + " on " + target.GetType().FullName);
        }

        static object Convert(JsonElement v, Type type)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type == typeof(int)) return v.GetInt32();
            if (type == typeof(float)) return v.GetSingle();
            if (type == typeof(double)) return v.GetDouble();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                float Get(string k) => v.TryGetProperty(k, out var e) ? e.GetSingle() : 0f;
                var vec = new Vector3(Get("x"), Get("y"), Get("z"));
                if (type == typeof(Vector3)) return vec;
                return (Vector2)vec;
            }
            if (type == typeof(Color))
            {
                float Get(string k) => v.TryGetProperty(k, out var e) ? e.GetSingle() : 1f;
                return new Color(Get("r"), Get("g"), Get("b"), Get("a"));
            }
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(v.GetString(), type);
            throw new InvalidOperationException("Cannot set a field of type " + type + " from a prefab");
        }
    }
}
