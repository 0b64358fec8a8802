// Stand-in for the Unity engine (UnityEngine.Resources): loads assets from the data folder (Resources.DataPath); art is a blank placeholder.
//
// What a path "a/b" finds in DataPath (the first file "a/b.<ext>"; ".prefab" wins for GameObject/component
// loads, ".asset"/".json" for ScriptableObject loads):
//   a/b.txt, a/b.json, a/b.bytes (and any other file but .prefab/.asset) -> TextAsset (text and bytes)
//   a/b.json or a/b.asset, loaded as a ScriptableObject subclass -> that class, its serialized fields set
//       from the JSON object: { "fieldName": value, ... }
//   a/b.prefab -> a prefab (GameObject) built from JSON (format below); Load<SomeComponent> gives the
//       component of that type on the prefab's root
//   art (Sprite, Texture, Material, AudioClip, Font, Mesh, RuntimeAnimatorController, ... any other
//       UnityEngine.Object that is neither GameObject, Component, TextAsset nor ScriptableObject): the art
//       files are not in the tree, so the load gives a blank object of the asked type named after the path's
//       last part.
//   nothing found -> null, as in Unity.
// LoadAll("a") returns every asset under the folder a (and its subfolders). A loaded asset is cached: the
// same path and type give the same object again (as in Unity), until PlayerLoop.Reset.
//
// Prefab file format (JSON), one object per GameObject:
//   {
//     "name": "Block",                 optional; the root defaults to the file name
//     "active": true,                  optional (default true)
//     "tag": "Untagged", "layer": 0,   optional
//     "position": [0, 0, 0],           optional local position
//     "rotation": [0, 90, 0],          optional local rotation (Euler angles)
//     "scale": [1, 1, 1],              optional local scale
//     "components": [                  in order; a Transform is always there
//       { "type": "MapObject",         class name (or full name)
//         "enabled": true,             optional, for Behaviours
//         "fields": { "runtimeTypename": "block", "speed": 2.5, "tint": [1, 0, 0, 1],
//                     "target": "@Body/Head",          a GameObject or component by path in this prefab
//                     "head": "@Body/Head:Animator",   ... with an explicit component type
//                     "icon": "res:items/jewel" } }    another Resources asset
//     ],
//     "children": [ { ...the same... } ]
//   }
// A "fields" key may also name a public settable property (for the stand-in's own components: Image.color,
// Text.text, RectTransform.sizeDelta, ...). Field values: numbers, strings, booleans, enums by name or
// number, arrays/lists as JSON arrays, structs (Vector3, Color, ...) as arrays of their fields in order or as
// objects by field name, serializable classes as objects. A path "@" is the prefab root, "@a/b" a
// descendant (Transform.Find). Fields the file leaves out keep their defaults, and unset component fields
// get placeholders (see Serialization.cs). The same field format fills a ScriptableObject's JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache_ = new Dictionary<string, Object>();
        static string dataPath_;

        /// <summary>The data folder (default: the Resources folder beside the program).</summary>
        public static string DataPath
        {
            get { return dataPath_ ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { dataPath_ = value; cache_.Clear(); }
        }

        internal static void ClearCache()
        {
            cache_.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            path = path.Replace('\\', '/').Trim('/');
            var type = systemTypeInstance ?? typeof(Object);
            if (IsArt(type))
            {
                return Cached(path, type, () => Placeholder(type, path));
            }
            var file = FindFile(path, type);
            if (file == null)
            {
                return null;
            }
            return LoadFile(file, path, type);
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                result[i] = (T)all[i];
            }
            return result;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            path = (path ?? "").Replace('\\', '/').Trim('/');
            var dir = Path.Combine(DataPath, path);
            var list = new List<Object>();
            if (!Directory.Exists(dir))
            {
                return list.ToArray();
            }
            var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            var seen = new HashSet<string>();
            foreach (var file in files)
            {
                var rel = Path.GetRelativePath(DataPath, file).Replace('\\', '/');
                var assetPath = StripExtension(rel);
                if (!Fits(file, type) || !seen.Add(assetPath + "|" + Path.GetExtension(file)))
                {
                    continue;
                }
                var asset = LoadFile(file, assetPath, type);
                if (!ReferenceEquals(asset, null))
                {
                    list.Add(asset);
                }
            }
            return list.ToArray();
        }

        // ---- files ----

        static bool IsArt(Type type)
        {
            return type != typeof(Object) && typeof(Object).IsAssignableFrom(type) && type != typeof(GameObject)
                && !typeof(Component).IsAssignableFrom(type) && !typeof(TextAsset).IsAssignableFrom(type)
                && !typeof(ScriptableObject).IsAssignableFrom(type);
        }

        static string StripExtension(string rel)
        {
            var ext = Path.GetExtension(rel);
            return ext.Length == 0 ? rel : rel.Substring(0, rel.Length - ext.Length);
        }

        // Whether a file can give an asset of this type.
        static bool Fits(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(Object))
            {
                return ext != ".asset";
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                return ext == ".prefab";
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return ext == ".asset" || ext == ".json";
            }
            if (typeof(TextAsset).IsAssignableFrom(type))
            {
                return ext != ".prefab" && ext != ".asset";
            }
            return false;
        }

        static string FindFile(string path, Type type)
        {
            var full = Path.Combine(DataPath, path);
            var dir = Path.GetDirectoryName(full);
            var baseName = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            var files = Directory.GetFiles(dir, baseName + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
            {
                if (StripExtension(Path.GetFileName(f)) == baseName && Fits(f, type))
                {
                    return f;
                }
            }
            return null;
        }

        static Object Cached(string key, Type type, Func<Object> load)
        {
            key = type.FullName + "|" + key;
            Object o;
            if (cache_.TryGetValue(key, out o) && Object.IsAlive(o))
            {
                return o;
            }
            o = load();
            if (!ReferenceEquals(o, null))
            {
                cache_[key] = o;
            }
            return o;
        }

        static Object Placeholder(Type type, string path)
        {
            if (type.IsAbstract)
            {
                return null;
            }
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            return o;
        }

        // The asset in the file (the same object each time: a prefab is built once, whatever type asks).
        static Object LoadFile(string file, string path, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".prefab")
            {
                var go = (GameObject)Cached(file, typeof(GameObject), () => PrefabLoader.Build(File.ReadAllText(file), Path.GetFileName(path)));
                if (type == typeof(GameObject) || type == typeof(Object))
                {
                    return go;
                }
                return go.GetComponent(type);
            }
            var kind = typeof(ScriptableObject).IsAssignableFrom(type) ? type : typeof(TextAsset);
            return Cached(file, kind, () => ReadFile(file, path, kind));
        }

        static Object ReadFile(string file, string path, Type type)
        {
            var name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                using (var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    JsonFields.Set(so, doc.RootElement, null);
                }
                ScriptableObject.Awaken(so);
                return so;
            }
            return new TextAsset(name, File.ReadAllBytes(file));
        }
    }

    // Builds a prefab asset (see the format at the top of Resources.cs).
    static class PrefabLoader
    {
        internal static GameObject Build(string json, string defaultName)
        {
            PlayerLoop.buildingAssets_++;
            try
            {
                using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    var fields = new List<KeyValuePair<Component, JsonElement>>();
                    var root = BuildObject(doc.RootElement, defaultName, null, fields);
                    foreach (var p in fields)
                    {
                        JsonFields.Set(p.Key, p.Value, root);
                    }
                    foreach (var p in fields)
                    {
                        Placeholders.Fill(p.Key);
                    }
                    return root;
                }
            }
            finally
            {
                PlayerLoop.buildingAssets_--;
            }
        }

        static GameObject BuildObject(JsonElement e, string defaultName, Transform parent, List<KeyValuePair<Component, JsonElement>> fields)
        {
            JsonElement v;
            var go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : defaultName);
            if (e.TryGetProperty("active", out v))
            {
                go.activeSelf_ = v.GetBoolean();
            }
            if (e.TryGetProperty("tag", out v))
            {
                go.tag = v.GetString();
            }
            if (e.TryGetProperty("layer", out v))
            {
                go.layer = v.GetInt32();
            }
            if (parent != null)
            {
                go.transform_.parent_ = parent;
                parent.children_.Add(go.transform_);
            }
            var t = go.transform_;
            if (e.TryGetProperty("position", out v))
            {
                t.localPosition_ = (Vector3)JsonFields.Convert(v, typeof(Vector3), null);
            }
            if (e.TryGetProperty("rotation", out v))
            {
                t.localRotation_ = Quaternion.Euler((Vector3)JsonFields.Convert(v, typeof(Vector3), null));
            }
            if (e.TryGetProperty("scale", out v))
            {
                t.localScale_ = (Vector3)JsonFields.Convert(v, typeof(Vector3), null);
            }
            if (e.TryGetProperty("components", out v))
            {
                foreach (var ce in v.EnumerateArray())
                {
                    var typeName = ce.GetProperty("type").GetString();
                    var type = TypeLookup.Find(typeName, typeof(Component));
                    if (type == null)
                    {
                        throw new InvalidOperationException("prefab " + defaultName + ": no component class " + typeName);
                    }
                    var comp = go.GetComponent(type);
                    if (comp == null || !(comp is Transform))
                    {
                        comp = PlayerLoop.AddComponentNoFill(go, type);
                    }
                    JsonElement en;
                    if (ce.TryGetProperty("enabled", out en) && comp is Behaviour)
                    {
                        ((Behaviour)comp).enabled_ = en.GetBoolean();
                    }
                    JsonElement fe;
                    if (ce.TryGetProperty("fields", out fe))
                    {
                        fields.Add(new KeyValuePair<Component, JsonElement>(comp, fe.Clone()));
                    }
                    else
                    {
                        fields.Add(new KeyValuePair<Component, JsonElement>(comp, default(JsonElement)));
                    }
                }
            }
            if (e.TryGetProperty("children", out v))
            {
                foreach (var ch in v.EnumerateArray())
                {
                    // The object's transform now, which a RectTransform component may have replaced.
                    BuildObject(ch, "GameObject", go.transform_, fields);
                }
            }
            return go;
        }
    }

    // Sets serialized fields from JSON values.
    static class JsonFields
    {
        internal static void Set(object target, JsonElement obj, GameObject prefabRoot)
        {
            if (obj.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            var fields = SerializedFields.Of(target.GetType());
            foreach (var prop in obj.EnumerateObject())
            {
                FieldInfo field = null;
                foreach (var f in fields)
                {
                    if (f.Name == prop.Name)
                    {
                        field = f;
                        break;
                    }
                }
                if (field != null)
                {
                    field.SetValue(target, Convert(prop.Value, field.FieldType, prefabRoot));
                    continue;
                }
                // The stand-in's own components keep their state behind properties (Image.color, Text.text, ...).
                var property = target.GetType().GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public);
                if (property == null || !property.CanWrite)
                {
                    throw new InvalidOperationException(target.GetType().Name + " has no serialized field " + prop.Name);
                }
                property.SetValue(target, Convert(prop.Value, property.PropertyType, prefabRoot));
            }
        }

        internal static object Convert(JsonElement e, Type type, GameObject prefabRoot)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (type == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String)
                {
                    return Enum.Parse(type, e.GetString());
                }
                return Enum.ToObject(type, e.GetInt64());
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return System.Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(byte[]) && e.ValueKind == JsonValueKind.String)
            {
                return System.Convert.FromBase64String(e.GetString());
            }
            if (type.IsArray)
            {
                var et = type.GetElementType();
                var items = new List<object>();
                foreach (var item in e.EnumerateArray())
                {
                    items.Add(Convert(item, et, prefabRoot));
                }
                var array = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in e.EnumerateArray())
                {
                    list.Add(Convert(item, et, prefabRoot));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference(e.GetString(), type, prefabRoot);
            }
            // A struct or a serializable class: fields by name, or (an array) the public fields in order.
            object value = Activator.CreateInstance(type, true);
            if (e.ValueKind == JsonValueKind.Array)
            {
                var publicFields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                int i = 0;
                foreach (var item in e.EnumerateArray())
                {
                    if (i >= publicFields.Length)
                    {
                        break;
                    }
                    publicFields[i].SetValue(value, Convert(item, publicFields[i].FieldType, prefabRoot));
                    i++;
                }
                return value;
            }
            foreach (var prop in e.EnumerateObject())
            {
                // A private field of a base class (UnityEventBase's calls) is found on that class.
                FieldInfo f = null;
                for (var t = type; f == null && t != null; t = t.BaseType)
                {
                    f = t.GetField(prop.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                if (f == null)
                {
                    throw new InvalidOperationException(type.Name + " has no field " + prop.Name);
                }
                f.SetValue(value, Convert(prop.Value, f.FieldType, prefabRoot));
            }
            return value;
        }

        static Object Reference(string r, Type type, GameObject prefabRoot)
        {
            if (string.IsNullOrEmpty(r))
            {
                return null;
            }
            if (r.StartsWith("res:", StringComparison.Ordinal))
            {
                return Resources.Load(r.Substring(4), type);
            }
            if (r.StartsWith("@", StringComparison.Ordinal) && prefabRoot != null)
            {
                string path = r.Substring(1);
                string compType = null;
                int colon = path.IndexOf(':');
                if (colon >= 0)
                {
                    compType = path.Substring(colon + 1);
                    path = path.Substring(0, colon);
                }
                var t = path.Length == 0 ? prefabRoot.transform_ : prefabRoot.transform_.Find(path);
                if (t == null)
                {
                    throw new InvalidOperationException("prefab " + prefabRoot.name_ + ": no object at " + r);
                }
                if (type == typeof(GameObject))
                {
                    return t.gameObject_;
                }
                if (compType != null)
                {
                    return t.gameObject_.GetComponent(compType);
                }
                return t.gameObject_.GetComponent(type);
            }
            throw new InvalidOperationException("unknown reference " + r + " (use \"@path\" or \"res:path\")");
        }
    }
}
