using ActionEngine;
using UnityEngine;

/// <summary>
/// The world map's cube level display, revealed by its appear action when cube levels unlock.
/// </summary>
public sealed class CubeLevelController : MonoBehaviour
{
    [SerializeField]
    private AEScriptRunner appearAEX;

    /// <summary>
    /// The controller of the current scene; null when the scene has none.
    /// </summary>
    public static CubeLevelController Instance { get; private set; }

    public AEScriptRunner AppearAEX
    {
        get { return appearAEX; }
    }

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
}
