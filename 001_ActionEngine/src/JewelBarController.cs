using UnityEngine;

/// <summary>
/// Top bar showing the player's jewels.
/// </summary>
public sealed class JewelBarController : MoneyBarController
{
    public GameObject jewelIcon;

    /// <summary>
    /// The bar of the current scene; null when the scene has none.
    /// </summary>
    public static JewelBarController instance { get; private set; }

    protected override string ItemId
    {
        get { return "jewel"; }
    }

    public override GameObject GetMoneyIcon()
    {
        return jewelIcon;
    }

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
}
