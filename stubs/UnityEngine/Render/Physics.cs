// Stand-in for the Unity engine (UnityEngine.Physics, Collider, BoxCollider, Rigidbody, RaycastHit, CollisionFlags):
// no simulation; Raycast is real against the enabled box colliders of active objects.
namespace UnityEngine
{
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
    }

    /// <summary>
    /// Unity also defines Ignore = 1, which this enum leaves out. A value of 1 cast in still makes
    /// Raycast skip triggers, because it is neither Collide nor UseGlobal.
    /// </summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Collide = 2,
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // World-space axis-aligned box around the collider.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Distance along the ray to where it enters the collider; rays starting inside miss, as in Unity.
        internal virtual bool RaycastLocal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            // Only BoxCollider overrides this, so colliders of any other shape are never hit by
            // Physics.Raycast in this stub, unlike Unity, where sphere, capsule and mesh colliders
            // take part as well.
            hit = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 half = size * 0.5f;
                Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + new Vector3(
                        (i & 1) == 0 ? -half.x : half.x,
                        (i & 2) == 0 ? -half.y : half.y,
                        (i & 4) == 0 ? -half.z : half.z);
                    b.Encapsulate(m.MultiplyPoint3x4(corner));
                }
                return b;
            }
        }

        internal override bool RaycastLocal(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Matrix4x4 toWorld = transform.localToWorldMatrix;
            Matrix4x4 toLocal = toWorld.inverse;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            Vector3 half = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)) * 0.5f;
            Vector3 lo = center - half, hi = center + half;

            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                float sign = -1f;
                if (t1 > t2)
                {
                    float t = t1; t1 = t2; t2 = t;
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = i;
                    enterSign = sign;
                }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            // Starting inside (or the box behind the ray): no hit.
            if (enterAxis < 0 || tEnter < 0f) return false;

            Vector3 localPoint = o + d * tEnter;
            Vector3 worldPoint = toWorld.MultiplyPoint3x4(localPoint);
            float distance = (worldPoint - ray.origin).magnitude;
            if (distance > maxDistance) return false;

            Vector3 localNormal = Vector3.zero;
            localNormal[enterAxis] = enterSign;
            hit.point = worldPoint;
            hit.normal = toLocal.transpose.MultiplyVector(localNormal).normalized;
            hit.distance = distance;
            hit.collider = this;
            return true;
        }
    }

    public static class Physics
    {
        // Unity's default: raycasts also hit trigger colliders.
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        // The nearest hit among the enabled colliders of active objects on the layers in layerMask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit();
            bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                if (c.isTrigger && !hitTriggers) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit h;
                if (!c.RaycastLocal(ray, maxDistance, out h)) continue;
                if (!found || h.distance < hitInfo.distance)
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }
    }
}
