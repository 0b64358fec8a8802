/// <summary>
/// Marks map objects that the map editor does not rotate.
/// </summary>
public interface IMapNonRotatable
{
}
