/// <summary>
/// WorldPositionUtil's conversions called on the position itself.
/// </summary>
public static class IntCoordExtensions
{
    public static IntCoord GetViewPos(this IntCoord worldPos, ViewType viewType)
    {
        return WorldPositionUtil.GetViewPos(worldPos, viewType);
    }
}
