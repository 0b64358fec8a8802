using UnityEngine;

/// <summary>
/// The four views and their camera yaw: FRONT 0, RIGHT 90, BACK 180 and LEFT 270 degrees about Y.
/// A view's positions are world positions turned back by its yaw, as WorldPositionUtil.GetViewPos
/// does (RIGHT maps (x, y, z) to (-z, y, x)).
/// </summary>
public static class ViewTypeUtil
{
    public static Vector3 GetAngleFrom(this ViewType viewType)
    {
        switch (viewType)
        {
            case ViewType.RIGHT:
                return new Vector3(0f, 90f, 0f);
            case ViewType.BACK:
                return new Vector3(0f, 180f, 0f);
            case ViewType.LEFT:
                return new Vector3(0f, 270f, 0f);
            default:
                return Vector3.zero;
        }
    }

    public static Quaternion GetQAngleFrom(this ViewType viewType)
    {
        return Quaternion.Euler(GetAngleFrom(viewType));
    }

    /// <summary>
    /// FRONT_VIEW for FRONT and BACK, SIDE_VIEW for RIGHT and LEFT.
    /// </summary>
    public static ViewType ViewMaskOf(this ViewType viewType)
    {
        return viewType & ViewType.VIEW_MASK;
    }

    /// <summary>
    /// True for FRONT and BACK.
    /// </summary>
    public static bool IsFrontView(ViewType viewType)
    {
        return ViewMaskOf(viewType) == ViewType.FRONT_VIEW;
    }

    /// <summary>
    /// The view whose yaw is nearest to the angle's yaw; any number of full turns is allowed.
    /// </summary>
    public static ViewType GetViewTypeFrom(this Vector3 angle)
    {
        int quarter = Mathf.RoundToInt(angle.y / 90f) % 4;
        if (quarter < 0)
        {
            quarter += 4;
        }

        switch (quarter)
        {
            case 1:
                return ViewType.RIGHT;
            case 2:
                return ViewType.BACK;
            case 3:
                return ViewType.LEFT;
            default:
                return ViewType.FRONT;
        }
    }

    /// <summary>
    /// The view as seen by an object turned by eulerAngles (only its yaw counts).
    /// </summary>
    public static ViewType GetLocalViewType(ViewType globalViewType, Vector3 eulerAngles)
    {
        return GetViewTypeFrom(new Vector3(0f, GetAngleFrom(globalViewType).y - eulerAngles.y, 0f));
    }

    /// <summary>
    /// The world direction that points right on screen in the view.
    /// </summary>
    public static Vector3 GetRight(ViewType viewType)
    {
        return WorldPositionUtil.GetWorldPos(Vector3.right, viewType);
    }

    /// <summary>
    /// The position's depth in the view (its view z); larger is further from the camera.
    /// </summary>
    public static float GetAbsDepthBy(ViewType viewType, Vector3 position)
    {
        return WorldPositionUtil.GetViewPos(position, viewType).z;
    }

    /// <summary>
    /// Moves position along the view's depth axis to the given depth; what the view sees of it
    /// stays where it was.
    /// </summary>
    public static void SetAbsDepthBy(ViewType viewType, ref Vector3 position, float depth)
    {
        var viewPos = WorldPositionUtil.GetViewPos(position, viewType);
        viewPos.z = depth;
        position = WorldPositionUtil.GetWorldPos(viewPos, viewType);
    }

    /// <summary>
    /// Moves position along the view's depth axis to the depth of source.
    /// </summary>
    public static void SetDepthBy(ViewType viewType, ref Vector3 position, Vector3 source)
    {
        SetAbsDepthBy(viewType, ref position, GetAbsDepthBy(viewType, source));
    }

    /// <summary>
    /// The view as written in path data: its number ("0" to "3").
    /// </summary>
    public static string ToPathString(ViewType viewType)
    {
        return ((int)viewType).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static ViewType FromPathString(string text)
    {
        return (ViewType)int.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
    }
}
