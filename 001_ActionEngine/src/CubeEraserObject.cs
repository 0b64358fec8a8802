/// <summary>
/// Functional map object type that adds no members of its own.
/// </summary>
public class CubeEraserObject : FunctionalObject
{
}
