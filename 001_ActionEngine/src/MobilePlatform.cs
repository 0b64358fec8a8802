/// <summary>
/// Declares two empty types; the platform adds nothing beyond BasePlatform.
/// </summary>
public sealed class MobilePlatform : BasePlatform
{
}

public sealed class MobilePlatformManager
{
}
