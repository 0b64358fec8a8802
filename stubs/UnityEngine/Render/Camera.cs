// Stand-in for the Unity engine (UnityEngine.Camera): nothing is rendered (Render clears a target texture); the
// projection settings are kept and the screen/viewport/world conversions are computed from them, the transform and
// Screen's size.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TransparencySortMode
    {
        CustomAxis = 3,
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
    }

    public class Camera : Behaviour
    {
        float aspect_ = -1f;
        bool customView_;
        Matrix4x4 worldToCamera_ = Matrix4x4.identity;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }
        // Normalized viewport rectangle on the screen.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                {
                    if (c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        // The enabled cameras on active objects.
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.isActiveAndEnabled) list.Add(c);
                }
                return list.ToArray();
            }
        }

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Mathf.RoundToInt(Screen.width * rect.width); }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Mathf.RoundToInt(Screen.height * rect.height); }
        }

        public Rect pixelRect
        {
            get
            {
                if (targetTexture != null) return new Rect(0f, 0f, targetTexture.width, targetTexture.height);
                return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);
            }
        }

        // Width over height of the view, unless set.
        public float aspect
        {
            get
            {
                if (aspect_ > 0f) return aspect_;
                int h = pixelHeight;
                return h > 0 ? (float)pixelWidth / h : 1f;
            }
            set { aspect_ = value; }
        }

        // World to view space (the camera looks along -Z in view space), from the transform unless set.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                if (customView_) return worldToCamera_;
                Transform t = transform;
                Matrix4x4 camToWorld = Matrix4x4.TRS(t.position, t.rotation, Vector3.one);
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * camToWorld.inverse;
            }
            set
            {
                worldToCamera_ = value;
                customView_ = true;
            }
        }

        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public void ResetWorldToCameraMatrix()
        {
            customView_ = false;
        }

        // Half the view's height and width at the given distance in front of the camera.
        void HalfExtents(float distance, out float halfWidth, out float halfHeight)
        {
            halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            halfWidth = halfHeight * aspect;
        }

        // Viewport (0..1 across the view, z = distance from the camera) to world.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw, hh;
            HalfExtents(position.z, out hw, out hh);
            Vector3 view = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, -position.z);
            return cameraToWorldMatrix.MultiplyPoint(view);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
            float distance = -view.z;
            float hw, hh;
            HalfExtents(distance, out hw, out hh);
            float x = hw != 0f ? view.x / hw * 0.5f + 0.5f : 0.5f;
            float y = hh != 0f ? view.y / hh * 0.5f + 0.5f : 0.5f;
            return new Vector3(x, y, distance);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        // Screen pixels (z = distance from the camera) to world.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        // Takes the other camera's settings, and its transform's place, as Unity does.
        public void CopyFrom(Camera other)
        {
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            transparencySortMode = other.transparencySortMode;
            rect = other.rect;
            aspect_ = other.aspect_;
            customView_ = other.customView_;
            worldToCamera_ = other.worldToCamera_;
            if (!ReferenceEquals(gameObject_, null) && !ReferenceEquals(other.gameObject_, null))
            {
                transform.position = other.transform.position;
                transform.rotation = other.transform.rotation;
            }
        }

        // Nothing is drawn: a target texture is cleared to the background colour.
        public void Render()
        {
            if (targetTexture != null) targetTexture.Clear(backgroundColor);
        }

        public void RenderWithShader(Shader shader, string replacementTag)
        {
        }
    }
}
