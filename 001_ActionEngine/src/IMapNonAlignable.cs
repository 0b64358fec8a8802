/// <summary>
/// Marks map objects that the map editor does not snap to the block grid.
/// </summary>
public interface IMapNonAlignable
{
}
