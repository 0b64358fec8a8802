/*
 * Lets a scene object build and play an action whose class is named by its serialized script
 * field. FindBuilder finds that class by reflection across the loaded assemblies and caches a
 * delegate to its static Create, keyed by name. Create then calls that delegate with a fresh
 * Context, which resolves keys first from the caller's dictionary, then from the serialized
 * AEScriptData list, then from the "$self" fallback. Play builds a new action on every call and
 * starts it through AE.Start on the runner's one ActionInstance, which IsPlaying and Kill also
 * read.
 */
namespace ActionEngine
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;

    /// <summary>
    /// One named value of an AEScriptRunner, typed by AEScriptDataType. Transform, GameObject and
    /// AEScript values are held in objectValue.
    /// </summary>
    [Serializable]
    public class AEScriptData
    {
        public string key;
        public AEScriptDataType type;
        public float floatValue;
        public int intValue;
        public bool boolValue;
        public string stringValue;
        public Vector2 vector2Value;
        public Vector3 vector3Value;
        public UnityEngine.Object objectValue;

        /// <summary>
        /// SetInt and SetVector3 switch type along with the value, so Value next reads the field
        /// just written; the other typed fields keep their old contents.
        /// </summary>
        public void SetInt(int value)
        {
            type = AEScriptDataType.Int;
            intValue = value;
        }

        public void SetVector3(Vector3 value)
        {
            type = AEScriptDataType.Vector3;
            vector3Value = value;
        }

        /// <summary>
        /// Boxes the field chosen by type; every type without its own case here falls to
        /// objectValue, which may be null.
        /// </summary>
        internal object Value
        {
            get
            {
                switch (type) {
                    case AEScriptDataType.Float: return floatValue;
                    case AEScriptDataType.Int: return intValue;
                    case AEScriptDataType.Bool: return boolValue;
                    case AEScriptDataType.String: return stringValue;
                    case AEScriptDataType.Vector2: return vector2Value;
                    case AEScriptDataType.Vector3: return vector3Value;
                    default: return objectValue;
                }
            }
        }
    }

    /// <summary>
    /// Builds an action with the static Create(IAEScriptContext) of the class named by script
    /// (e.g. "GoNextLevelAEX"), which reads its values through the context: the values passed to
    /// Create first, then the serialized data; "$self" defaults to this runner's GameObject.
    /// </summary>
    public class AEScriptRunner : MonoBehaviour
    {
        [SerializeField]
        private string script;

        [SerializeField]
        private List<AEScriptData> data = new List<AEScriptData>();

        /// <summary>
        /// One ActionInstance is reused for every Play of this runner, so IsPlaying and Kill always
        /// refer to the most recent play.
        /// </summary>
        readonly ActionInstance instance_ = new ActionInstance();

        /// <summary>
        /// Static, so every runner shares it: a script name is resolved once per app domain and
        /// then served from here; entries are never removed.
        /// </summary>
        static readonly Dictionary<string, Func<IAEScriptContext, ActionBase>> builders_ =
            new Dictionary<string, Func<IAEScriptContext, ActionBase>>();

        public ActionBase Create()
        {
            return Create(null);
        }

        /// <summary>
        /// values may be null. A runner with no script builds no action (null, which AE.Play
        /// completes at once); a script naming no class with a static Create(IAEScriptContext)
        /// throws.
        /// </summary>
        public ActionBase Create(Dictionary<string, object> values)
        {
            // A null or empty script returns before any lookup, so an unset runner never throws
            // here.
            if (string.IsNullOrEmpty(script)) {
                return null;
            }
            // Values passed here reach only this build, since each call gets its own Context.
            return FindBuilder(script)(new Context(this, values));
        }

        /// <summary>
        /// The serialized value with that key, or null.
        /// </summary>
        public AEScriptData FindData(string key)
        {
            // Linear scan in list order: with duplicate keys the first entry wins.
            for (int i = 0; i < data.Count; ++i) {
                if (data[i].key == key) {
                    return data[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the action and plays it on scaled time, killing this runner's previous play.
        /// </summary>
        public ActionInstance Play()
        {
            return Play(UpdateType.NORMAL);
        }

        /// <summary>
        /// UNSCALED plays on unscaled time; NORMAL and FIXED on scaled time.
        /// </summary>
        public ActionInstance Play(UpdateType updateType)
        {
            // Create runs before AE.Start, so a builder that throws leaves the previous play
            // untouched; no values are passed, so the action reads only serialized data and
            // "$self".
            return AE.Start(Create(), instance_, updateType, false);
        }

        public bool IsPlaying()
        {
            // Any state other than Running, including a finished or killed play, reports false.
            return instance_.State == ActionInstance.InstanceState.Running;
        }

        public void Kill()
        {
            instance_.Kill();
        }

        static Func<IAEScriptContext, ActionBase> FindBuilder(string name)
        {
            Func<IAEScriptContext, ActionBase> builder;
            // A hit skips the assembly scan; a failed name is not cached, so it is scanned and
            // throws again on each call.
            if (builders_.TryGetValue(name, out builder)) {
                return builder;
            }
            MethodInfo method = null;
            // GetType(name, false) needs the full type name, namespace included, and returns null
            // instead of throwing; the first assembly whose type has a public static Create taking
            // exactly one IAEScriptContext wins, and same-named types without one are skipped.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                var type = assembly.GetType(name, false);
                if (type == null) {
                    continue;
                }
                method = type.GetMethod("Create", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(IAEScriptContext) }, null);
                if (method != null) {
                    break;
                }
            }
            // Create may return ActionBase or any subclass; CreateDelegate binds such a method to
            // Func<IAEScriptContext, ActionBase> because delegate return types are covariant for
            // reference types.
            if (method == null || !typeof(ActionBase).IsAssignableFrom(method.ReturnType)) {
                throw new InvalidOperationException("AEScriptRunner: no action script class '" + name + "' with a static Create(IAEScriptContext)");
            }
            builder = (Func<IAEScriptContext, ActionBase>)Delegate.CreateDelegate(typeof(Func<IAEScriptContext, ActionBase>), method);
            builders_[name] = builder;
            return builder;
        }

        /// <summary>
        /// The values one Create call reads.
        /// </summary>
        sealed class Context : IAEScriptContext
        {
            readonly AEScriptRunner runner_;
            readonly Dictionary<string, object> values_;

            public Context(AEScriptRunner runner, Dictionary<string, object> values)
            {
                runner_ = runner;
                values_ = values;
            }

            /// <summary>
            /// A passed or serialized entry named "$self" overrides the runner's own GameObject,
            /// and a key found with a null value still counts as found, so the lookup stops there.
            /// </summary>
            bool TryGet(string key, out object value)
            {
                if (values_ != null && values_.TryGetValue(key, out value)) {
                    return true;
                }
                var found = runner_.FindData(key);
                if (found != null) {
                    value = found.Value;
                    return true;
                }
                if (key == "$self") {
                    value = runner_.gameObject;
                    return true;
                }
                value = null;
                return false;
            }

            public float GetFloat(string key, float defValue = 0)
            {
                object value;
                // A found null gives defValue; any other value goes through Convert, so a
                // serialized Int 3 reads as 3f, and a value Convert cannot handle, such as a
                // Vector2, throws InvalidCastException.
                return TryGet(key, out value) && value != null ? Convert.ToSingle(value) : defValue;
            }

            public int GetInt(string key, int defValue = 0)
            {
                object value;
                return TryGet(key, out value) && value != null ? Convert.ToInt32(value) : defValue;
            }

            public bool GetBool(string key, bool defValue = false)
            {
                object value;
                // A string is parsed, so "True" reads as true while other text throws
                // FormatException.
                return TryGet(key, out value) && value != null ? Convert.ToBoolean(value) : defValue;
            }

            public string GetString(string key, string defValue = null)
            {
                object value;
                // Any non-null value is turned to text with ToString, so a float 1.5 comes back as
                // its string form.
                return TryGet(key, out value) && value != null ? value.ToString() : defValue;
            }

            public Vector2 GetVector2(string key, Vector2 defValue = default(Vector2))
            {
                object value;
                // Unlike the numeric getters, a found value of another type, or null, yields
                // defValue instead of throwing.
                if (!TryGet(key, out value)) {
                    return defValue;
                }
                // A Vector3 drops z through Unity's implicit conversion: (1, 2, 3) reads as (1,
                // 2).
                if (value is Vector3) {
                    return (Vector3)value;
                }
                return value is Vector2 ? (Vector2)value : defValue;
            }

            public Vector3 GetVector3(string key, Vector3 defValue = default(Vector3))
            {
                object value;
                if (!TryGet(key, out value)) {
                    return defValue;
                }
                // A Vector2 gains z = 0: (1, 2) reads as (1, 2, 0).
                if (value is Vector2) {
                    return (Vector2)value;
                }
                return value is Vector3 ? (Vector3)value : defValue;
            }

            public Transform GetTransform(string key, Transform defValue = null)
            {
                object value;
                if (!TryGet(key, out value)) {
                    return defValue;
                }
                // Accepts a GameObject or any Component; Unity's null comparison makes a destroyed
                // object count as null, so it yields defValue.
                var go = value as GameObject;
                if (go != null) {
                    return go.transform;
                }
                var component = value as Component;
                return component != null ? component.transform : defValue;
            }

            public GameObject GetGameObject(string key, GameObject defValue = null)
            {
                object value;
                if (!TryGet(key, out value)) {
                    return defValue;
                }
                var go = value as GameObject;
                if (go != null) {
                    return go;
                }
                var component = value as Component;
                return component != null ? component.gameObject : defValue;
            }

            public AEScriptRunner GetAEScript(string key, AEScriptRunner defValue = null)
            {
                object value;
                if (!TryGet(key, out value)) {
                    return defValue;
                }
                // A stored runner is returned as it is. A GameObject gives its first
                // AEScriptRunner through GetComponent, which can be null rather than defValue when
                // there is none. Other components are not searched.
                var runner = value as AEScriptRunner;
                if (runner != null) {
                    return runner;
                }
                var go = value as GameObject;
                return go != null ? go.GetComponent<AEScriptRunner>() : defValue;
            }
        }
    }
}
