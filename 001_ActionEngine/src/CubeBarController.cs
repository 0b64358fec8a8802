using UnityEngine;

/// <summary>
/// Top bar showing the player's cubes.
/// </summary>
public sealed class CubeBarController : MoneyBarController
{
    public GameObject cubeIcon;

    /// <summary>
    /// The bar of the current scene; null when the scene has none.
    /// </summary>
    public static CubeBarController instance { get; private set; }

    protected override string ItemId
    {
        get { return "cube"; }
    }

    public override GameObject GetMoneyIcon()
    {
        return cubeIcon;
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
