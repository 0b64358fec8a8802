/*
 * Contract for views that update their billboard against a target Transform.
 */
using UnityEngine;

public interface IBillboardView
{
    void UpdateBillboard(Transform target);
}
