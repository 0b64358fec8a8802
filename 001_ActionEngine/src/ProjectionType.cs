/// <summary>
/// Camera projection choice: orthogonal, which is zero and the default, or perspective.
/// </summary>
public enum ProjectionType
{
    ORTHOGONAL = 0,
    PERSPECTIVE = 1,
}
