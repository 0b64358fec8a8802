using UnityEngine;

/// <summary>
/// The world map's way into the hidden levels; only scenes that offer them have one.
/// </summary>
public sealed class HiddenLevelController : MonoBehaviour
{
    /// <summary>
    /// The controller of the current scene; null when the scene has none.
    /// </summary>
    public static HiddenLevelController Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Opens the hidden level list scrolled to the mascot set setId.
    /// </summary>
    public void OpenPopup(string setId)
    {
        Popup<HiddenLevelPopup, HiddenLevelPopupProp>.Create()
            .SetActiveSetId(setId)
            .Open();
    }
}
