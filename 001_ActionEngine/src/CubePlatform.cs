/// <summary>
/// A platform that adds no behaviour beyond BasePlatform.
/// </summary>
public sealed class CubePlatform : BasePlatform
{
}
