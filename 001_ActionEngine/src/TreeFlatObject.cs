/// <summary>
/// Decorative flat object type that adds no members.
/// </summary>
public class TreeFlatObject : DecoFlatObject
{
}
