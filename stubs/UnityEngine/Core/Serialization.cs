// Stand-in for the Unity engine's serialization (no Unity type): which fields Unity serializes, Instantiate's deep copy, and the blank placeholders for unset component fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Finds a type by its name (or full name) in the loaded assemblies.
    static class TypeLookup
    {
        static readonly Dictionary<string, Type> cache_ = new Dictionary<string, Type>();

        internal static Type Find(string name, Type baseType)
        {
            string key = baseType.FullName + "|" + name;
            Type found;
            if (cache_.TryGetValue(key, out found))
            {
                return found;
            }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (var t in types)
                {
                    if (t != null && (t.FullName == name || t.Name == name) && baseType.IsAssignableFrom(t))
                    {
                        found = t;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            cache_[key] = found;
            return found;
        }
    }

    static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache_ = new Dictionary<Type, FieldInfo[]>();

        // Types of the stand-in itself: their whole state is copied by Instantiate, as Unity copies a
        // built-in component's state.
        internal static bool IsEngineType(Type t)
        {
            var ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal);
        }

        static bool IsCoreBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(object) || t == typeof(ValueType);
        }

        /// <summary>The fields Unity would serialize on this type (public or [SerializeField], not
        /// [NonSerialized], not static/readonly), base types included; for the stand-in's own types, every
        /// instance field below the core base classes.</summary>
        internal static FieldInfo[] Of(Type type)
        {
            FieldInfo[] result;
            if (cache_.TryGetValue(type, out result))
            {
                return result;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsCoreBase(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(CompilerGeneratedAttribute), false) && !engine)
                    {
                        continue;
                    }
                    if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType)))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            cache_[type] = result;
            return result;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(t.GetGenericArguments()[0]);
            }
            if (t.IsValueType)
            {
                return true;
            }
            return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && ((t.Attributes & TypeAttributes.Serializable) != 0 || IsEngineType(t));
        }

        static bool IsSerializableElement(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Copies a value for Instantiate: references to objects inside the copied hierarchy are
        /// remapped, arrays, lists and serializable classes are copied.</summary>
        internal static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            var o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 10)
            {
                return value;
            }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (IsList(type))
            {
                var src = (IList)value;
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in src)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            if (type.IsValueType)
            {
                return value;
            }
            if (!IsSerializableType(type))
            {
                return value;
            }
            var clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }

        // Copies the serialized fields; a value that Unity would not copy (a delegate, a dictionary, ...)
        // leaves the copy's own value as its constructor made it.
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Of(src.GetType()))
            {
                var value = f.GetValue(src);
                if (value != null && !(value is Array) && !IsList(value.GetType()) && !IsSerializableType(value.GetType()))
                {
                    continue;
                }
                f.SetValue(dst, CloneValue(value, map, depth));
            }
        }
    }

    static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                SerializedFields.CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                var so = copy as ScriptableObject;
                if (so != null)
                {
                    ScriptableObject.Awaken(so);
                }
                return copy;
            }
            var srcRoot = go ?? comp.gameObject_;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneTree(srcRoot, map, pairs);
            root.name_ = srcRoot.name_ + "(Clone)";
            foreach (var p in pairs)
            {
                CopyComponent(p.Key, p.Value, map);
            }
            // Place the copy: under the parent keeping the original's local pose, or at its world pose.
            var t = root.transform_;
            var src = srcRoot.transform_;
            if (parent != null)
            {
                t.parent_ = parent;
                parent.children_.Add(t);
            }
            else
            {
                t.localPosition_ = src.position;
                t.localRotation_ = src.rotation;
            }
            // (The original's unset fields got their placeholders when it was built, and the copy has them too.)
            PlayerLoop.ActivateTree(root);
            if (comp != null)
            {
                return map[comp];
            }
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = GameObject.Create(src.name_, src.transform_.GetType());
            dst.activeSelf_ = src.activeSelf_;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            dst.hideFlags = src.hideFlags;
            map[src] = dst;
            map[src.transform_] = dst.transform_;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform_, dst.transform_));
            foreach (var c in src.components_)
            {
                if (c is Transform || c.destroyed_)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject_ = dst;
                dst.components_.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src.transform_.children_)
            {
                var childCopy = CloneTree(child.gameObject_, map, pairs);
                childCopy.transform_.parent_ = dst.transform_;
                dst.transform_.children_.Add(childCopy.transform_);
            }
            return dst;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            dst.hideFlags = src.hideFlags;
            var st = src as Transform;
            if (st != null)
            {
                var dt = (Transform)dst;
                dt.localPosition_ = st.localPosition_;
                dt.localRotation_ = st.localRotation_;
                dt.localScale_ = st.localScale_;
            }
            var sb = src as Behaviour;
            if (sb != null)
            {
                ((Behaviour)dst).enabled_ = sb.enabled_;
            }
            SerializedFields.CopyFields(src, dst, map, 0);
        }
    }

    /// <summary>
    /// A serialized field of a component or GameObject type that is still unset when a component is added
    /// or instantiated gets a blank placeholder: a child object named after the field, with a component of
    /// the declared type (filled the same way, up to 3 levels deep). Null arrays and lists become empty,
    /// null strings empty, null serializable classes new, as Unity's serializer leaves them.
    /// </summary>
    static class Placeholders
    {
        const int MaxDepth = 3;
        internal static int depth_;

        internal static void Fill(Component comp)
        {
            var type = comp.GetType();
            if (SerializedFields.IsEngineType(type))
            {
                return;
            }
            foreach (var f in SerializedFields.Of(type))
            {
                if (SerializedFields.IsEngineType(f.DeclaringType))
                {
                    continue;
                }
                var ft = f.FieldType;
                var value = f.GetValue(comp);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (!Object.IsAlive(value as Object) && depth_ < MaxDepth)
                    {
                        var placeholder = Make(comp, f.Name, ft);
                        if (!ReferenceEquals(placeholder, null))
                        {
                            f.SetValue(comp, placeholder);
                        }
                    }
                }
                else if (value == null)
                {
                    f.SetValue(comp, Blank(ft, 0));
                }
            }
        }

        static Object Make(Component owner, string name, Type type)
        {
            bool isGameObject = type == typeof(GameObject);
            if (!isGameObject && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract))
            {
                return null;
            }
            bool asset = owner.gameObject.isAsset_;
            depth_++;
            if (asset)
            {
                PlayerLoop.buildingAssets_++;
            }
            try
            {
                var go = new GameObject(name);
                go.transform_.parent_ = owner.transform;
                owner.transform.children_.Add(go.transform_);
                if (isGameObject)
                {
                    return go;
                }
                if (type == typeof(Transform))
                {
                    return go.transform_;
                }
                return go.AddComponent(type);
            }
            finally
            {
                depth_--;
                if (asset)
                {
                    PlayerLoop.buildingAssets_--;
                }
            }
        }

        static object Blank(Type t, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(t);
            }
            if (t.IsValueType || t.IsAbstract || depth > 3 || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            var obj = Activator.CreateInstance(t, true);
            foreach (var f in SerializedFields.Of(t))
            {
                if (!typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(obj) == null)
                {
                    f.SetValue(obj, Blank(f.FieldType, depth + 1));
                }
            }
            return obj;
        }
    }
}
