using System;
using UnityEngine;

/// <summary>
/// Flag that marks where the character was sent; its transform sits at that world position while
/// shown.
/// </summary>
public sealed class ClickFlag : MonoBehaviour
{
    [SerializeField]
    private GameObject flag;

    private bool visible_;

    /// <summary>
    /// The flag that woke last; it stays set while its scene is torn down, so the map objects that
    /// listen to it can let go in their OnDestroy.
    /// </summary>
    public static ClickFlag Instance { get; private set; }

    /// <summary>
    /// Raised each time the flag is put up.
    /// </summary>
    public event Action OnShow;

    /// <summary>
    /// Raised when a shown flag is taken down.
    /// </summary>
    public event Action OnHide;

    private void Awake()
    {
        Instance = this;
        flag.SetActive(false);
    }

    /// <summary>
    /// Puts the flag up at worldPos, also when it is already up elsewhere. viewType is the view
    /// the position was picked in.
    /// </summary>
    public void ShowUp(ViewType viewType, Vector3 worldPos)
    {
        transform.position = worldPos;
        flag.SetActive(true);
        visible_ = true;

        if (OnShow != null)
        {
            OnShow();
        }
    }

    public void Hide()
    {
        if (!visible_)
        {
            return;
        }

        visible_ = false;
        flag.SetActive(false);

        if (OnHide != null)
        {
            OnHide();
        }
    }
}
