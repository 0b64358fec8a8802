/// <summary>
/// Prop for popups that need no settings of their own.
/// </summary>
public sealed class DefaultPopupProp : PopupProp<DefaultPopupProp>
{
}
