using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result of a round of cube levels: the cubes won and the levels that gave them.
/// </summary>
public sealed class CubeLevelResultPopup : Popup<CubeLevelResultPopup, CubeLevelResultPopupProp>
{
    [SerializeField]
    private Text cubeText;
    [SerializeField]
    private Text levelsText;
    [SerializeField]
    private EvledorButton okButton;

    public override string[] GetActiveBarOptions()
    {
        return new string[] { "cube_bar_option_without_buy" };
    }

    protected override void OnAwake()
    {
        okButton.SetClickHandler(() => Dismiss());
    }

    protected override void OnOpen()
    {
        cubeText.text = Prop.Cube.ToString();

        // Levels are listed in the order given; no levels leave the text empty.
        var levels = Prop.Levels;
        var names = new string[levels == null ? 0 : levels.Length];
        for (var i = 0; i < names.Length; ++i)
        {
            names[i] = levels[i].ToString();
        }

        levelsText.text = string.Join(", ", names);
    }
}
