/// <summary>
/// Marks map objects that the map editor does not select.
/// </summary>
public interface IMapNonSelectable
{
}
