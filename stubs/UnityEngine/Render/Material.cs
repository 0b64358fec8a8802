// Stand-in for the Unity engine (UnityEngine.Material, Shader, ShaderVariantCollection): plain data holders, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids_ = new Dictionary<string, int>();
        static readonly List<string> names_ = new List<string>();
        static readonly Dictionary<string, Shader> found_ = new Dictionary<string, Shader>();

        public Shader()
        {
        }

        internal Shader(string name)
        {
            this.name = name;
        }

        // Shaders are known by name only; the same name gives the same shader.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (found_)
            {
                Shader s;
                if (!found_.TryGetValue(name, out s))
                {
                    s = new Shader(name);
                    found_[name] = s;
                }
                return s;
            }
        }

        // A unique id per property name, the same for the whole run.
        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            lock (ids_)
            {
                int id;
                if (!ids_.TryGetValue(name, out id))
                {
                    id = names_.Count;
                    names_.Add(name);
                    ids_[name] = id;
                }
                return id;
            }
        }

        internal static string IDToName(int id)
        {
            lock (ids_)
            {
                return id >= 0 && id < names_.Count ? names_[id] : "<" + id + ">";
            }
        }

        // Global shader values only matter to drawing, and nothing is drawn.
        public static void SetGlobalFloat(int nameID, float value) { }

        public static void SetGlobalTexture(int nameID, Texture value) { }
    }

    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }

        // Nothing to compile here; it just remembers that it was warmed up.
        public void WarmUp()
        {
            isWarmedUp = true;
        }
    }

    // Keeps every property that is set, by name, and gives it back; nothing is drawn.
    public class Material : Object
    {
        enum Kind
        {
            Float,
            Vector,
            Texture,
        }

        // One set property. A plain list of values, so that Instantiate's field copy copies it.
        struct Property
        {
            public string name;
            public Kind kind;
            public Vector4 value;
            public Texture texture;
        }

        List<Property> properties_ = new List<Property>();

        // A blank material (the stand-in's placeholder for art that is not here).
        Material()
        {
        }

        public Material(Shader shader)
        {
            name = "";
        }

        // A copy of the source's shader and properties.
        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        int Find(string name, Kind kind)
        {
            for (int i = 0; i < properties_.Count; i++)
            {
                if (properties_[i].name == name && properties_[i].kind == kind) return i;
            }
            return -1;
        }

        void Set(string name, Kind kind, Vector4 value, Texture texture)
        {
            var p = new Property { name = name, kind = kind, value = value, texture = texture };
            int i = Find(name, kind);
            if (i >= 0) properties_[i] = p;
            else properties_.Add(p);
        }

        bool TryGet(string name, Kind kind, out Property p)
        {
            int i = Find(name, kind);
            p = i >= 0 ? properties_[i] : new Property();
            return i >= 0;
        }

        public void SetFloat(string name, float value) { Set(name, Kind.Float, new Vector4(value, 0f, 0f, 0f), null); }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToName(nameID), value); }
        public float GetFloat(string name)
        {
            Property p;
            return TryGet(name, Kind.Float, out p) ? p.value.x : 0f;
        }
        public float GetFloat(int nameID) { return GetFloat(Shader.IDToName(nameID)); }

        // Ints are kept as floats, as Unity does.
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        // Colors and vectors are the same four numbers, as in Unity.
        public void SetColor(string name, Color value) { Set(name, Kind.Vector, value, null); }
        public Color GetColor(string name)
        {
            Property p;
            if (TryGet(name, Kind.Vector, out p)) return p.value;
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string name, Vector4 value) { Set(name, Kind.Vector, value, null); }

        public void SetTexture(string name, Texture value) { Set(name, Kind.Texture, Vector4.zero, value); }
        public Texture GetTexture(string name)
        {
            Property p;
            return TryGet(name, Kind.Texture, out p) ? p.texture : null;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (Property p in mat.properties_) Set(p.name, p.kind, p.value, p.texture);
        }
    }
}
