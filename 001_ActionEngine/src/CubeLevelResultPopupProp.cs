/// <summary>
/// Settings for CubeLevelResultPopup: the cubes won and the cube levels that gave them.
/// </summary>
public sealed class CubeLevelResultPopupProp : PopupProp<CubeLevelResultPopupProp>
{
    public int Cube { get; private set; }
    public int[] Levels { get; private set; }

    public CubeLevelResultPopupProp SetCube(int cube)
    {
        Cube = cube;
        return this;
    }

    public CubeLevelResultPopupProp SetLevels(int[] levels)
    {
        Levels = levels;
        return this;
    }
}
