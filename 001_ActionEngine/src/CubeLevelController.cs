using ActionEngine;
using System.Collections;
using UnityEngine;

/// <summary>
/// The world map's cube level display, revealed by its appear action when cube levels unlock.
/// A round whose levels are all cleared ends here: its reward is claimed in the map's blocking
/// sequence queue and shown with the round's levels.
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

    private void Start()
    {
        var gameService = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
        if (gameService.IsCubeLevelClaimable())
        {
            World3DScene.Instance.EnqueueBlockingSequence(ClaimCubeLevels(gameService));
        }
    }

    private IEnumerator ClaimCubeLevels(PlayerGameService gameService)
    {
        // The claim empties the round's levels; the popup lists the ones it pays for.
        var levels = gameService.GetGameState().cubeLevels;
        var cube = gameService.ClaimCubeLevels();
        yield return Popup<CubeLevelResultPopup, CubeLevelResultPopupProp>.Create()
            .SetCube(cube)
            .SetLevels(levels)
            .OpenAndWait();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
