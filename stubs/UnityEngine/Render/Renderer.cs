// Stand-in for the Unity engine (UnityEngine.Renderer and its kinds, MeshFilter): plain data holders, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] materials_ = new Material[0];

        public bool enabled { get; set; } = true;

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
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materials_.Clone(); }
            set
            {
                materials_ = value == null ? new Material[0] : (Material[])value.Clone();
            }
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
        public Mesh sharedMesh { get; set; }
    }
}
