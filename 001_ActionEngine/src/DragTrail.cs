/*
 * Draws a ribbon that trails a drag and fades out over time. AddPoint records each sample relative
 * to the parent, with a width that shrinks as velocity grows. Each LateUpdate drops samples older
 * than lifeTime, smooths the rest with quadratic Bezier curves through segment midpoints, and
 * rebuilds one triangle strip from the result. The mesh, the vertex lists and the smoothing list
 * are reused every frame, so anything CreateSmoothLine returns is valid only until the next call.
 * Start caches the parent transform and must run before AddPoint.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter), typeof(ColorMultiplier))]
public sealed class DragTrail : MonoBehaviour
{
    //-------------- inspector
    public float maxWidth = 0.3f;
    public float minWidth = 0.1f;
    public float lifeTime = 0.15f;
    public int minSegments = 32;
    public int maxSegments = 64;
    public float segmentDistance = 10;

    //-------------- public implementations

    public Color Color { set { colorMul_.color = value; } }

    //-------------- private implementations

    Mesh mesh_;
    MeshFilter mf_;
    Transform parentTr_;
    ColorMultiplier colorMul_;

    /// <summary>
    /// Reused buffers that are cleared at the start of every mesh rebuild; the numbers are only
    /// initial capacities.
    /// </summary>
    List<Vector3> verticesCache_ = new List<Vector3>(500);
    List<Vector3> normalsCache_ = new List<Vector3>(500);
    List<Vector2> uvCache_ = new List<Vector2>(500);
    List<int> indicesCache_ = new List<int>(500);

    /// <summary>
    /// Smoothing emits between minSegments and maxSegments points for each interior sample, so this
    /// list grows much larger than points_.
    /// </summary>
    List<TouchPoint> smoothPointsCache_ = new List<TouchPoint>(1500);

    /// <summary>
    /// Raw drag samples, oldest first. LateUpdate's trimming depends on this order.
    /// </summary>
    List<TouchPoint> points_ = new List<TouchPoint>(150);

    //-------------- core logics

    struct TouchPoint
    {
        public float createdTime;
        public float width;
        public Vector3 position;

        public TouchPoint(float createdTime, float width, Vector3 position)
        {
            this.createdTime = createdTime;
            this.width = width;
            this.position = position;
        }
    }

    void Start()
    {
        parentTr_ = transform.parent;
        mf_ = GetComponent<MeshFilter>();
        colorMul_ = GetComponent<ColorMultiplier>();
        mesh_ = new Mesh();
        mesh_.hideFlags = HideFlags.DontSave;
        mesh_.MarkDynamic();
        // Passing false keeps the mesh readable, so it can be rewritten every frame.
        mesh_.UploadMeshData(false);
    }

    void OnDestroy()
    {
        if (mesh_ != null)
        {
            DestroyImmediate(mesh_);
        }
    }

    void CreateLineMesh(ref Mesh mesh, List<TouchPoint> points)
    {
        verticesCache_.Clear();
        normalsCache_.Clear();
        uvCache_.Clear();
        indicesCache_.Clear();

        var verticies = verticesCache_;
        var normals = normalsCache_;
        var uvs = uvCache_;
        var indices = indicesCache_;

        // LateUpdate only calls this with at least two points, so the divisor is never zero. The U
        // coordinate runs from 0 at the first point to 1 at the last.
        float invPoints = 1.0f / (points.Count - 1);
        for (int i = 1; i < points.Count; i++)
        {
            var thisPoint = points[i - 1];
            var thatPoint = points[i];

            var p0 = thisPoint.position;
            var p1 = thatPoint.position;

            Vector3 diff = p1 - p0;
            diff.Normalize();
            // This vector is perpendicular to the segment in the XY plane and is scaled by the
            // later point's width. Adding it gives one edge vertex and subtracting it gives the
            // other.
            Vector3 cross = new Vector3(diff.y, -diff.x, 0);
            cross *= thatPoint.width;

            // The starting pair of edge vertices is emitted once, from the first point.
            if (i == 1)
            {
                var v0 = p0 + cross;
                var v1 = p0 - cross;
                verticies.Add(v0);
                verticies.Add(v1);
                normals.Add(Vector3.forward); normals.Add(Vector3.forward);
                uvs.Add(new Vector2(0, 0));
                uvs.Add(new Vector2(0, 1));
            }

            // diff is normalized, so its squared length is 1 for separate points and 0 for
            // coincident ones. When it is 0, the point is skipped, and the next quad joins back to
            // the last pair that was added.
            if (diff.sqrMagnitude < 0.01)
            {
                continue; // skip adding triangles..
            }
            else
            {
                float v = i * invPoints;

                var v2 = p1 + cross;
                var v3 = p1 - cross;
                verticies.Add(v2);
                verticies.Add(v3);
                normals.Add(Vector3.forward); normals.Add(Vector3.forward);
                uvs.Add(new Vector2(v, 0));
                uvs.Add(new Vector2(v, 1));

                // The previous pair (vcount-4, vcount-3) and the new pair (vcount-2, vcount-1)
                // form a quad. With 4 vertices this gives the triangles 0,1,2 and 2,1,3.
                int vcount = verticies.Count;
                indices.Add(vcount - 4);
                indices.Add(vcount - 3);
                indices.Add(vcount - 2);
                indices.Add(vcount - 2);
                indices.Add(vcount - 3);
                indices.Add(vcount - 1);
            }
        }

        // The mesh is cleared before new vertices are set, so old triangle indices never point
        // past the new vertex count.
        mesh.Clear(true);
        mesh.SetVertices(verticies);
        mesh.SetNormals(normals);
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(indices, 0);
    }

    /// <summary>
    /// Turns each interior point into a quadratic Bezier curve. The curve runs from the midpoint of
    /// the point's incoming segment to the midpoint of its outgoing segment, with the point itself
    /// as the control point, and width is interpolated the same way. With two or fewer points, the
    /// input list is returned unchanged.
    /// </summary>
    List<TouchPoint> CreateSmoothLine(List<TouchPoint> points)
    {
        // http://gamedev.stackexchange.com/questions/96138/how-to-sample-quadratic-bezier-at-regular-intervals

        if (points.Count <= 2)
        {
            return points;
        }

        smoothPointsCache_.Clear();

        var addToSmoothPoints = smoothPointsCache_;

        // The first output point is the midpoint of the first two samples, so the smoothed trail
        // starts halfway along the first raw segment.
        for (int i = 2; i < points.Count; ++i)
        {
            TouchPoint p0 = points[i - 2];
            TouchPoint p1 = points[i - 1];
            TouchPoint p2 = points[i];

            // getting midpoints of p0-p1 and p1-p2 
            Vector3 mid01 = (p1.position + p0.position) * 0.5f;
            Vector3 mid12 = (p2.position + p1.position) * 0.5f;

            // and interpolate 
            float dist = Vector3.Distance(mid01, mid12);

            // The segment count is dist / segmentDistance clamped to the range minSegments to
            // maxSegments. With the defaults, dist 50 gives 5, which is raised to 32.
            var calculateFactor = Mathf.Max(dist / segmentDistance, minSegments);
            int segments = (int)Mathf.Min(maxSegments, calculateFactor);

            float t = 0;
            float dt = 1.0f / segments;
            for (int j = 0; j < segments; ++j)
            {
                TouchPoint p;

                p = new TouchPoint();
                // t1 = (1 - t)^2 is the Bezier weight of the start midpoint.
                float t1 = Mathf.Pow((1 - t), 2);

                p.position = (mid01) * t1
                    + p1.position * 2 * (1 - t) * t
                    + mid12 * t * t;
                p.width = t1 * (p1.width + p0.width) / 2
                    + 2 * (1 - t) * t * p1.width
                    + t * t * (p2.width + p1.width) / 2;

                addToSmoothPoints.Add(p);
                t += dt;
            }

            // Samples stop just short of t = 1, so the end midpoint is appended explicitly.
            TouchPoint mid;
            mid = new TouchPoint();
            mid.position = mid12;
            mid.width = (p2.width + p1.width) / 2;
            addToSmoothPoints.Add(mid);

            // remember that the last midpoint (mid12)
            // is handled in the next loop iteration.
        }

        // add the last point
        addToSmoothPoints.Add(points[points.Count - 1]);

        return addToSmoothPoints;
    }

    public void Clear()
    {
        points_.Clear();
    }

    public void AddPoint(Vector3 worldPos, float velocity)
    {
        // The width is 0.5 * 0.85^(velocity * 0.000015), then clamped. At velocity 0 it is 0.5,
        // capped to maxWidth 0.3. At velocity 1,000,000 the exponent is 15, giving about 0.044,
        // which is raised to minWidth 0.1.
        float width = Mathf.Pow(0.85f, velocity * 0.000015f) * 0.5f;
        width = Mathf.Clamp(width, minWidth, maxWidth);

        // Only the parent's position is subtracted; the parent's rotation and scale are not
        // undone.
        Vector3 pos = worldPos - parentTr_.position;
        var point = new TouchPoint(Time.time, width, pos);
        points_.Add(point);
    }

    void LateUpdate()
    {
        // Finds the first sample that is still within lifeTime and removes everything before it.
        // If all samples have expired, index ends at the last one, so one stale sample stays and
        // the count check below hides the trail.
        int index = 0;
        for (int i = 0; i < points_.Count; i++)
        {
            TouchPoint p = points_[i];

            index = i;
            if (Time.time - p.createdTime <= lifeTime)
            {
                break;
            }
        }
        points_.RemoveRange(0, index);

        // make sure there's a minimum value since we are going to be drawing triangles
        if (points_.Count < 2)
        {
            // Clearing sharedMesh hides the trail but keeps the reusable mesh.
            mf_.sharedMesh = null;
            return;
        }

        var points = CreateSmoothLine(points_);
        CreateLineMesh(ref mesh_, points);

        mf_.sharedMesh = mesh_;
    }
}
