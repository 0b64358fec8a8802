/*
 * Wraps a horizontal scroll value into a local x offset within one tile of a TextureAtlasRenderer,
 * so a repeated texture seems to scroll without end. It also runs in the editor. LateUpdate
 * recomputes only when hPosition has changed, while calling UpdateNow with no argument always
 * recomputes.
 */
using UnityEngine;

[RequireComponent(typeof(TextureAtlasRenderer))]
[ExecuteInEditMode]
public class FarBackgroundInifiteScroller : MonoBehaviour
{
    public float hPosition;

    TextureAtlasRenderer renderer_;

    public TextureAtlasRenderer Renderer { get { return renderer_ ?? (renderer_ = GetComponent<TextureAtlasRenderer>()); } }

    float oldValue_;

    void Start()
    {
        UpdateNow(false);
    }

    public void UpdateNow(bool dirtyCheck = false)
    {
        if (dirtyCheck && oldValue_ == hPosition)
        {
            return;
        }
        // The value is stored even when the renderer is not ready. A later dirty check therefore
        // skips until hPosition changes again.
        oldValue_ = hPosition;
        
        if (Renderer == null || Renderer.SelectedTexture == null)
        {
            return;
        }
        
        var tileSize = Renderer.TileSize;

        float repeatX = Renderer.repeat.x;
        // Renderers repeated fewer than 4 times across are left where they are.
        if (repeatX < 4)
        {
            return;
        }

        float hSize = tileSize.x;
        
        var tr = transform.localPosition;

        // h
        float h = Mathf.Sign(hPosition);
        // Keeps the sign and wraps the magnitude into one tile. With a tile width of 3, hPosition
        // -7.5 gives -1.5 and 7.5 gives 1.5.
        tr.x = h * (Mathf.Abs(hPosition) % hSize);

        // The transform is written only when the position actually changes.
        if (tr == transform.localPosition)
            return;

        transform.localPosition = tr;
    }

    void LateUpdate()
    {
        UpdateNow(true);
    }
}
