/*
 * Tints a world's background by how gray its world object is, and forwards alpha and sky-scroll
 * position to its components. Each frame, red becomes 1 minus the sum of the world's Gray and the
 * global gray spread; green and blue stay 1 and alpha is kept. For example, Gray 0.3 and spread
 * 0.2 give red 0.5. Update does nothing until SetWorldObject is called.
 */
using UnityEngine;

[RequireComponent(typeof(ColorMultiplier))]
public class WorldBackground : MonoBehaviour
{
    public ColorMultiplier decoColor;
    public WorldSkyScroller skyScroller;

    private ColorMultiplier color_;
    private WorldObject2 worldObj_;

    void Awake()
    {
        color_ = GetComponent<ColorMultiplier>();
    }

    public void SetAlpha(float alpha)
    {
        color_.Alpha = alpha;
    }

    public void SetDecoAlpha(float alpha)
    {
        decoColor.Alpha = alpha;
    }

    public void SetWorldPosition(float position)
    {
        // The sky scroller is optional; without it the position is ignored.
        if (skyScroller != null)
        {
            skyScroller.scrollBasePosition = position;
        }
    }

    public void SetWorldObject (WorldObject2 worldObj)
    {
        this.worldObj_ = worldObj;
    }

    void Update ()
    {
        if (worldObj_ == null)
        {
            return;
        }

        var spread = GraySpreadController.Instance.graySpread;

        float colorLevel = worldObj_.Gray + spread;
        float colorValue = 1 - colorLevel;
        color_.color = new Color(colorValue, 1f, 1f, color_.Alpha);
    }
}
