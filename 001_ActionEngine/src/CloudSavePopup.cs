using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the player choose between the cloud save and the local save. Choosing only calls the
/// prop's handler; the caller dismisses the popup once the choice is confirmed.
/// </summary>
public sealed class CloudSavePopup : Popup<CloudSavePopup, CloudSavePopupProp>
{
    [Header("Cloud")]
    [SerializeField]
    private Text cloudDateText;
    [SerializeField]
    private Text cloudLevelText;
    [SerializeField]
    private Text cloudJewelText;
    [SerializeField]
    private EvledorButton cloudButton;

    [Header("Local")]
    [SerializeField]
    private Text localDateText;
    [SerializeField]
    private Text localLevelText;
    [SerializeField]
    private Text localJewelText;
    [SerializeField]
    private EvledorButton localButton;

    /// <summary>
    /// A choice must be made, so the back key does not close it.
    /// </summary>
    public override bool IsDismissable()
    {
        return false;
    }

    public override bool IsSupportBarGroup()
    {
        return false;
    }

    protected override void OnAwake()
    {
        cloudButton.SetClickHandler(OnCloudClick);
        localButton.SetClickHandler(OnLocalClick);
    }

    protected override void OnOpen()
    {
        ShowInfo(Prop.CloudInfo, cloudDateText, cloudLevelText, cloudJewelText);
        ShowInfo(Prop.LocalInfo, localDateText, localLevelText, localJewelText);
    }

    private static void ShowInfo(CloudSaveDisplayInfo info, Text dateText, Text levelText, Text jewelText)
    {
        // The save time is shown in the device's local time.
        dateText.text = info.date_utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        levelText.text = info.clearedLevel.ToString();
        jewelText.text = info.jewel.ToString();
    }

    private void OnCloudClick()
    {
        if (Prop.OnCloudSelect != null)
        {
            Prop.OnCloudSelect();
        }
    }

    private void OnLocalClick()
    {
        if (Prop.OnLocalSelect != null)
        {
            Prop.OnLocalSelect();
        }
    }
}
