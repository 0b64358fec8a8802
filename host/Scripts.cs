using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Puts the game's scripts on objects by class name, as Unity's scene files name them, and sets
    /// their serialized fields.
    /// </summary>
    public static class Scripts
    {
        static readonly Assembly game_ = typeof(MonoBehaviour).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The game's class of that full name.</summary>
        public static Type Find(string className)
        {
            return game_.GetType(className, true);
        }

        /// <summary>A new object, under parent when one is given.</summary>
        public static GameObject Object(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (!active)
            {
                go.SetActive(false);
            }
            return go;
        }

        /// <summary>A new UI object (with a RectTransform), under parent when one is given.</summary>
        public static GameObject UiObject(string name, Transform parent = null)
        {
            var go = Object(name, parent);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>Adds the script of that class to go.</summary>
        public static Component Add(GameObject go, string className)
        {
            return go.AddComponent(Find(className));
        }

        /// <summary>A new object (a UI object when ui) named after the class, with that script.</summary>
        public static Component New(string className, Transform parent = null, bool ui = false)
        {
            var type = Find(className);
            return (ui ? UiObject(type.Name, parent) : Object(type.Name, parent)).AddComponent(type);
        }

        /// <summary>
        /// Sets a field (any visibility, base classes too) of target; a dotted path reaches into a
        /// serializable class, e.g. "features.isPremium". Nothing happens when target is null.
        /// </summary>
        public static void Set(object target, string path, object value)
        {
            if (target == null)
            {
                return;
            }
            var names = path.Split('.');
            object owner = target;
            for (int i = 0; i < names.Length; i++)
            {
                var field = FindField(owner.GetType(), names[i]);
                if (field == null)
                {
                    Console.WriteLine("[host] " + target.GetType().Name + " has no field " + path);
                    return;
                }
                if (i < names.Length - 1)
                {
                    owner = field.GetValue(owner);
                    continue;
                }
                if (value != null && field.FieldType.IsEnum && value is string)
                {
                    value = Enum.Parse(field.FieldType, (string)value);
                }
                if (value != null && field.FieldType.IsArray && value is Array && !field.FieldType.IsInstanceOfType(value))
                {
                    var src = (Array)value;
                    var array = Array.CreateInstance(field.FieldType.GetElementType(), src.Length);
                    Array.Copy(src, array, src.Length);
                    value = array;
                }
                field.SetValue(owner, value);
            }
        }

        /// <summary>The value of a field of target (any visibility), or null.</summary>
        public static object Get(object target, string name)
        {
            if (target == null)
            {
                return null;
            }
            var field = FindField(target.GetType(), name);
            return field == null ? null : field.GetValue(target);
        }

        /// <summary>A field or property of target by name, or null.</summary>
        public static object Member(object target, string name)
        {
            if (target == null)
            {
                return null;
            }
            var property = target.GetType().GetProperty(name);
            return property != null ? property.GetValue(target) : Get(target, name);
        }

        /// <summary>Calls a public method of target by name; null when target is null.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target == null ? null : target.GetType().GetMethod(method).Invoke(target, args);
        }

        /// <summary>Adds one entry to a serialized list field (e.g. AEScriptRunner's data).</summary>
        public static void AddToList(object target, string name, object item)
        {
            var list = Get(target, name) as IList;
            if (list != null)
            {
                list.Add(item);
            }
        }

        /// <summary>A new instance of a serializable class of the game, by name.</summary>
        public static object Make(string className)
        {
            return Activator.CreateInstance(Find(className), true);
        }

        /// <summary>
        /// Makes now the parts that the stand-in would otherwise give owner as placeholders once
        /// the scene is built: for each unset serialized field of a component type, a child
        /// named after the field with that component. Made now, they wake before the objects
        /// added after owner, as the parts in a scene file do.
        /// </summary>
        public static void AddParts(Component owner)
        {
            for (var t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    var serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                    if (!serialized || f.IsInitOnly || !typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract
                        || f.FieldType == typeof(Transform) || (UnityEngine.Object)f.GetValue(owner) != null)
                    {
                        continue;
                    }
                    f.SetValue(owner, Object(f.Name, owner.transform).AddComponent(f.FieldType));
                }
            }
        }

        /// <summary>Sets a field of owner to a new child named after the field, with a component
        /// of the given type (for a field of an abstract type, such as Graphic, that the
        /// stand-in leaves unset).</summary>
        public static Component SetPart(Component owner, string field, Type type)
        {
            var part = UiObject(field, owner.transform).AddComponent(type);
            Set(owner, field, part);
            return part;
        }

        /// <summary>Fills an array field of owner with count new children (named field0, field1,
        /// ...), each with a component of the array's element type.</summary>
        public static Array AddArray(Component owner, string field, int count, bool ui = false)
        {
            var f = FindField(owner.GetType(), field);
            if (f == null || !f.FieldType.IsArray)
            {
                return null;
            }
            var elementType = f.FieldType.GetElementType();
            var array = Array.CreateInstance(elementType, count);
            for (int i = 0; i < count; i++)
            {
                var go = ui ? UiObject(field + i, owner.transform) : Object(field + i, owner.transform);
                array.SetValue(elementType == typeof(GameObject) ? (object)go : go.AddComponent(elementType), i);
            }
            f.SetValue(owner, array);
            return array;
        }

        /// <summary>The service registered for that class in the game's Locator.</summary>
        public static object Resolve(string className)
        {
            return Find("Backpack.Locator").GetMethod("Resolve").MakeGenericMethod(Find(className)).Invoke(null, null);
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }
    }
}
