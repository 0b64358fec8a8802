/*
 * Hooks the pause button to the game scene's pause menu and hides the menu by disabling raycasts
 * and flipping it out. The click handler is set in Start so it is added after every Awake.
 */
using UnityEngine;
using Backpack;

[RequireComponent(typeof(CanvasGroup), typeof(EvledorAnchoredPositionFlip))]
public class MenuDisplay : MonoBehaviour
{
    [SerializeField]
    EvledorButton pauseButton;

    public static MenuDisplay Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        pauseButton.SetClickHandler(() =>
        {
            GameScene.instance.ShowPauseMenu();
        });
    }

    public void Hide()
    {
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        GetComponent<EvledorAnchoredPositionFlip>().Hide();
    }
}
