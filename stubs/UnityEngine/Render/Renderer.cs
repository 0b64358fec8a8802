// Stand-in for the Unity engine (UnityEngine.Renderer and its kinds, MeshFilter): plain data holders, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] materials_ = new Material[0];
        // Set once `material(s)` made this renderer's own copies (a copy made by Instantiate starts without).
        [System.NonSerialized] bool ownMaterials_;

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        // Nothing is culled: visible while enabled on an active object.
        public bool isVisible
        {
            get { return enabled && IsAlive(gameObject_) && gameObject_.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return materials_.Length > 0 ? materials_[0] : null; }
            set
            {
                // A new array each time: a copy made by Instantiate may share the old one.
                Material[] arr = materials_.Length == 0 ? new Material[1] : (Material[])materials_.Clone();
                arr[0] = value;
                materials_ = arr;
                ownMaterials_ = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materials_.Clone(); }
            set
            {
                materials_ = value == null ? new Material[0] : (Material[])value.Clone();
                ownMaterials_ = false;
            }
        }

        // The first use gives this renderer its own copies of its materials, as Unity does.
        public Material material
        {
            get
            {
                MakeOwnMaterials();
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterials_ = true;
            }
        }

        public Material[] materials
        {
            get
            {
                MakeOwnMaterials();
                return sharedMaterials;
            }
            set
            {
                sharedMaterials = value;
                ownMaterials_ = true;
            }
        }

        void MakeOwnMaterials()
        {
            if (ownMaterials_) return;
            Material[] arr = new Material[materials_.Length];
            for (int i = 0; i < materials_.Length; i++)
            {
                Material m = materials_[i];
                if (m == null) continue;
                Material copy = new Material(m);
                copy.name = m.name + " (Instance)";
                arr[i] = copy;
            }
            materials_ = arr;
            ownMaterials_ = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float velocityScale { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh mesh_;
        [System.NonSerialized] bool ownMesh_;

        public Mesh sharedMesh
        {
            get { return mesh_; }
            set
            {
                mesh_ = value;
                ownMesh_ = false;
            }
        }

        // The first use gives this filter its own copy of the mesh, as Unity does.
        public Mesh mesh
        {
            get
            {
                if (!ownMesh_)
                {
                    Mesh copy = mesh_ != null ? Mesh.Copy(mesh_) : new Mesh();
                    if (mesh_ != null) copy.name = mesh_.name + " Instance";
                    mesh_ = copy;
                    ownMesh_ = true;
                }
                return mesh_;
            }
            set
            {
                mesh_ = value;
                ownMesh_ = true;
            }
        }
    }
}
