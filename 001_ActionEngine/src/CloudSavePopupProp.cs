/*
 * Holds the cloud and local save info that CloudSavePopup shows, plus one handler per choice. Each
 * setter stores its value and returns this same prop, so the settings can be chained when building
 * it.
 */
using System;

/// <summary>
/// Settings for CloudSavePopup: what the cloud and the local save hold, and what each choice
/// does.
/// </summary>
public sealed class CloudSavePopupProp : PopupProp<CloudSavePopupProp>
{
    public CloudSaveDisplayInfo CloudInfo { get; private set; }
    public CloudSaveDisplayInfo LocalInfo { get; private set; }
    /// <summary>
    /// A handler that is never set stays null, and the popup then does nothing on that button's
    /// click.
    /// </summary>
    public Action OnCloudSelect { get; private set; }
    public Action OnLocalSelect { get; private set; }

    public CloudSavePopupProp SetCloudInfo(CloudSaveDisplayInfo cloudInfo)
    {
        CloudInfo = cloudInfo;
        return this;
    }

    public CloudSavePopupProp SetLocalInfo(CloudSaveDisplayInfo localInfo)
    {
        LocalInfo = localInfo;
        return this;
    }

    public CloudSavePopupProp SetOnCloudSelect(Action onCloudSelect)
    {
        OnCloudSelect = onCloudSelect;
        return this;
    }

    public CloudSavePopupProp SetOnLocalSelect(Action onLocalSelect)
    {
        OnLocalSelect = onLocalSelect;
        return this;
    }
}
