/// <summary>
/// Resource paths shared by several screens.
/// </summary>
public static class ResPath
{
    /// <summary>
    /// The icon sprite of an item, under Resources "items/" like the other item icons.
    /// </summary>
    public static string GetItemSpritePath(string itemId)
    {
        return "items/" + itemId;
    }
}
