/// <summary>
/// Map object base for functional objects; it adds no members.
/// </summary>
public class FunctionalObject : MapObject {

}
