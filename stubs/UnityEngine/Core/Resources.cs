// Stand-in for Unity (Resources, ScriptableObject, TextAsset), written for this project from the scripts' calls.
// Resources.Load(path) reads the game's src/Assets/Resources/<path>, copied beside the build output:
// <path>.prefab is a GameObject hierarchy in JSON (DESIGN.md), <path>.asset the fields of a ScriptableObject
// whose class is the file's name, <path>.json/.txt/.bytes a TextAsset. Art is never drawn: a load of an art
// type (Sprite, AudioClip...) with no file gives a blank placeholder of that type named after its path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            // Neither Awake nor OnEnable is sent to the new object, unlike Unity, which calls both
            // when a ScriptableObject is created; assets that BuildAsset loads are made here too.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

        public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (!sLoaded.TryGetValue(path, out asset))
            {
                string file = Path.Combine(root, path);
                if (File.Exists(file + ".prefab"))
                    asset = BuildPrefab(file + ".prefab");
                else if (File.Exists(file + ".asset"))
                    asset = BuildAsset(file + ".asset");
                else
                {
                    var text = new[] { ".json", ".txt", ".bytes" }.Select(e => file + e).FirstOrDefault(File.Exists);
                    if (text != null)
                        asset = new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(text) };
                }
                if (asset != null)
                    sLoaded[path] = asset;
            }
            if (asset == null)
            {
                bool art = type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)
                    && !typeof(TextAsset).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type);
                if (!art)
                    return null;
                // The placeholder is not stored in sLoaded, so every load of the same missing art
                // path gives a new object, unlike a loaded Unity asset, which is the same object
                // on every load.
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = path;
                return asset;
            }
            if (typeof(Component).IsAssignableFrom(type) && asset is GameObject)
                return ((GameObject)asset).GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// Nothing is unloaded and sLoaded keeps every asset, unlike Unity, which frees
        /// unreferenced assets; the operation is already done when it is returned.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        internal static Type FindType(string name)
        {
            Type type;
            if (!sTypes.TryGetValue(name, out type))
            {
                var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                });
                type = types.Where(t => typeof(Object).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
                    .OrderBy(t => t.FullName == name ? 0 : t.Namespace == null ? 1 : 2).FirstOrDefault();
                if (type == null)
                    throw new Exception("Resources: no class " + name);
                sTypes[name] = type;
            }
            return type;
        }

        static Object BuildAsset(string file)
        {
            var so = ScriptableObject.CreateInstance(FindType(Path.GetFileNameWithoutExtension(file)));
            using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                foreach (var p in doc.RootElement.EnumerateObject())
                    SetMember(so, p.Name, p.Value, null);
            return so;
        }

        static GameObject BuildPrefab(string file)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                var fields = new List<KeyValuePair<GameObject, JsonElement>>();
                var go = BuildObject(doc.RootElement, null, fields);
                foreach (var f in fields)
                {
                    foreach (var p in f.Value.EnumerateObject())
                    {
                        int dot = p.Name.IndexOf('.');
                        var target = f.Key.GetComponent(FindType(p.Name.Substring(0, dot)));
                        SetMember(target, p.Name.Substring(dot + 1), p.Value, go);
                    }
                }
                return go;
            }
        }

        static GameObject BuildObject(JsonElement e, Transform parent, List<KeyValuePair<GameObject, JsonElement>> fields)
        {
            var go = new GameObject(e.GetProperty("name").GetString(), true);
            JsonElement v;
            if (e.TryGetProperty("active", out v))
                go.mActiveSelf = v.GetBoolean();
            if (parent != null)
            {
                go.transform.mParent = parent;
                parent.mChildren.Add(go.transform);
            }
            if (e.TryGetProperty("components", out v))
                foreach (var c in v.EnumerateArray())
                    go.AddComponent(FindType(c.GetString()));
            if (e.TryGetProperty("fields", out v))
                fields.Add(new KeyValuePair<GameObject, JsonElement>(go, v));
            if (e.TryGetProperty("children", out v))
                foreach (var c in v.EnumerateArray())
                    BuildObject(c, go.transform, fields);
            return go;
        }

        static void SetMember(object target, string member, JsonElement value, GameObject root)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var p = t.GetProperty(member, flags);
                var e = p != null && p.CanRead ? p.GetValue(target) as Events.UnityEventBase : null;
                if (e != null)
                {
                    // A call wired in the editor: "[child/path:]Component.Method[(object/path)]", or an array of them.
                    foreach (var call in value.ValueKind == JsonValueKind.Array ? value.EnumerateArray().ToArray() : new[] { value })
                    {
                        string s = call.GetString();
                        int open = s.EndsWith(")") ? s.IndexOf('(') : s.Length;
                        var argument = open < s.Length ? root.transform.Find(s.Substring(open + 1, s.Length - open - 2)).gameObject : null;
                        s = s.Substring(0, open);
                        int colon = s.IndexOf(':'), dot = s.LastIndexOf('.');
                        var go = colon < 0 ? root : root.transform.Find(s.Substring(0, colon)).gameObject;
                        var component = go.GetComponent(FindType(s.Substring(colon + 1, dot - colon - 1)));
                        e.mPersistent.Add(new Events.UnityEventBase.PersistentCall { target = component, method = s.Substring(dot + 1), argument = argument });
                    }
                    return;
                }
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, root));
                    return;
                }
                var f = t.GetField(member, flags);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType, root));
                    return;
                }
            }
            throw new Exception("Resources: " + target.GetType().Name + " has no member " + member);
        }

        // Numbers, strings, bools, enums, [x,y(,z)] vectors, and object references by a path from the prefab's root.
        static object Convert(JsonElement value, Type type, GameObject root)
        {
            if (value.ValueKind == JsonValueKind.Null)
                return null;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = value.EnumerateArray().Select(x => Convert(x, item, root)).ToArray();
                var array = Array.CreateInstance(item, items.Length);
                Array.Copy(items, array, items.Length);
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                var n = value.EnumerateArray().Select(x => x.GetSingle()).Concat(new[] { 0f }).ToArray();
                return type == typeof(Vector3) ? (object)new Vector3(n[0], n[1], n[2]) : new Vector2(n[0], n[1]);
            }
            if (type.IsEnum)
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt32());
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (root == null || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
                    return Load(value.GetString(), type);
                var t = root.transform.Find(value.GetString());
                if (t == null)
                    throw new Exception("Resources: " + root.name + " has no child " + value.GetString());
                return type == typeof(GameObject) ? (object)t.gameObject : t.gameObject.GetComponent(type);
            }
            if (type == typeof(string))
                return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
            if (type == typeof(bool))
                return value.GetBoolean();
            return System.Convert.ChangeType(value.GetRawText(), type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
