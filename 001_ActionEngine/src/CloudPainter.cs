using UnityEngine;

/// <summary>
/// Fills its object with clouds made from brush: brush.iteration copies of brush.cloud along the
/// horizontal line, within brush.spread across, each with a random scale and alpha in the brush's
/// ranges.
/// </summary>
public sealed class CloudPainter : MonoBehaviour
{
    public CloudBrush brush;

    /// <summary>
    /// Removes every child at once, painted clouds included.
    /// </summary>
    public void ClearChildrens()
    {
        while (transform.childCount > 0)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Adds the clouds to those already there; nothing is painted without a brush or cloud prefab.
    /// </summary>
    public void PaintClouds()
    {
        if (brush == null || brush.cloud == null)
        {
            return;
        }

        var half = brush.spread * 0.5f;
        for (var i = 0; i < brush.iteration; ++i)
        {
            var cloud = Instantiate(brush.cloud);
            cloud.transform.SetParent(transform, false);
            cloud.transform.localPosition = new Vector3(Random.Range(-half, half), 0.0f, 0.0f);

            var scale = Random.Range(brush.minScale, brush.maxScale);
            cloud.transform.localScale = new Vector3(scale, scale, scale);

            var color = cloud.GetComponent<ColorMultiplier>();
            if (color != null)
            {
                color.Alpha = Random.Range(brush.minAlpha, brush.maxAlpha);
            }
        }
    }
}
