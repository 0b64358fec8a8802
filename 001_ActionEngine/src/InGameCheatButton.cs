/*
 * Wires the button to toggle debug window input when the config allows a cheat button. Otherwise
 * the object is hidden.
 */
using UnityEngine;
using Backpack;

public class InGameCheatButton : MonoBehaviour
{
    void Awake()
    {
        if (GameConfig.Default.showCheatButton)
        {
            var button = GetComponent<EvledorButton>();
            button.SetClickHandler(_OnClick);
        }
        else
            gameObject.SetActive(false);
    }

    void _OnClick()
    {
        DebugWindow.Instance.ToggleInput();
    }
}
