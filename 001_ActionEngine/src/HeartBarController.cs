using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar showing the player's hearts. Its count follows the heart state every frame unless
/// updates are disabled, so a heart still flying to the bar is not counted before it lands.
/// </summary>
public sealed class HeartBarController : MonoBehaviour
{
    public GameObject heartIcon;

    [SerializeField]
    private Text countText;

    private bool updateEnabled_ = true;

    /// <summary>
    /// The bar of the current scene; null when the scene has none.
    /// </summary>
    public static HeartBarController instance { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Keeps the shown count as it is until EnableUpdate.
    /// </summary>
    public void DisableUpdate()
    {
        updateEnabled_ = false;
    }

    public void EnableUpdate()
    {
        updateEnabled_ = true;
        Refresh();
    }

    private void Update()
    {
        if (updateEnabled_)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        var stateManager = Backpack.Locator.Resolve<PlayerStateManager>();
        if (stateManager == null)
        {
            return;
        }

        countText.text = stateManager.GetService<PlayerHeartService>().GetHeartCount().ToString();
    }
}
