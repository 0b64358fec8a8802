/// <summary>
/// Popup systems other than PopupSystem.Default.
/// </summary>
public static class PopupSystems
{
    private static PopupSystem overlay_;

    /// <summary>
    /// Shown above the scene's popups and kept across scene loads; the back key closes its
    /// popups first. Made on first use.
    /// </summary>
    public static PopupSystem Overlay
    {
        get
        {
            if (overlay_ == null)
            {
                overlay_ = PopupSystem.Create("OverlayPopupSystem", true);
            }

            return overlay_;
        }
    }
}
