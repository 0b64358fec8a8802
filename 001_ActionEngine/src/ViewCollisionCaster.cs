using UnityEngine;

/// <summary>
/// Casts rays through the level as the current view shows it: depth is ignored, so the first
/// solid block on screen along the ray is hit, whatever its distance from the camera.
/// </summary>
public sealed class ViewCollisionCaster : MonoBehaviour
{
    const int MAX_CELLS = 15;

    static ViewCollisionCaster instance_;

    public static ViewCollisionCaster Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new GameObject("ViewCollisionCaster").AddComponent<ViewCollisionCaster>();
            }
            return instance_;
        }
    }

    /// <summary>
    /// Returns the block hit and its distance from origin to the block's near face, or null.
    /// </summary>
    public MapObjectBlock RaycastBlock(Vector3 origin, Vector3 direction, out RaycastHit hit)
    {
        hit = new RaycastHit();
        var game = GameScene.instance;
        var viewType = game.ViewType;
        var viewOrigin = WorldPositionUtil.GetViewPos(origin, viewType);
        var viewDir = WorldPositionUtil.GetViewPos(direction, viewType);
        var step = new IntCoord(Mathf.RoundToInt(Mathf.Sign(viewDir.x) * (Mathf.Abs(viewDir.x) > 0.5f ? 1 : 0)),
            Mathf.RoundToInt(Mathf.Sign(viewDir.y) * (Mathf.Abs(viewDir.y) > 0.5f ? 1 : 0)), 0);
        var block = game.ActiveMap.CastFrontSolidBlock(viewType,
            Mathf.RoundToInt(viewOrigin.x), Mathf.RoundToInt(viewOrigin.y), step, null, MAX_CELLS);
        if (block == null)
        {
            return null;
        }
        var blockView = WorldPositionUtil.GetViewPos(block.transform.position, viewType);
        var offset = new Vector2(blockView.x - viewOrigin.x, blockView.y - viewOrigin.y);
        hit.point = block.transform.position;
        hit.distance = Mathf.Max(0f, offset.magnitude - 0.5f);
        return block;
    }
}
