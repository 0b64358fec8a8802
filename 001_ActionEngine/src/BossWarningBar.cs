/*
 * Scrolls a tiled bar image sideways by moving its left offset scrollSpeed units per second. The
 * offset wraps every sprite width, so it stays within one tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossWarningBar : MonoBehaviour
{
    public float scrollOffset = 0;
    public float scrollSpeed = 500;
    public bool inverse = false;
    RectTransform rectTr_;
    float imgWidth_;
    float offset_;

    void Awake()
    {
        rectTr_ = GetComponent<RectTransform>();
        Image img = GetComponent<Image>();
        imgWidth_ = img.sprite.rect.width;
        offset_ = scrollOffset;
    }

    void Update()
    {
        offset_ += scrollSpeed * Time.deltaTime;
        offset_ = offset_ % imgWidth_;
        Vector2 offset = rectTr_.offsetMin;
        // Example with a width of 200 and offset_ of 50: the normal bar gets x = -50. The inverse
        // bar gets C = 1, so x = 50 - 200 = -150, scrolling the other way.
        if (inverse)
        {
            int C = Mathf.CeilToInt(offset_ / imgWidth_);
            offset.x = offset_ - C * imgWidth_;
        }
        else
            offset.x = -offset_;
        rectTr_.offsetMin = offset;
    }
}
