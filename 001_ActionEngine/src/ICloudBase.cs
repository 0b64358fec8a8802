/*
 * Contract for cloud visuals: set scale and alpha, get the size at a given scale, and get the
 * transform.
 */
using UnityEngine;

public interface ICloudBase
{
    void SetScale(float scale);

    void SetAlpha(float alpha);

    Vector2 GetSize(float scale);

    Transform GetTransform();
}
