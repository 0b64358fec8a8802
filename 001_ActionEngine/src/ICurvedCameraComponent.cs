/*
 * Component contract with a single OnCameraUpdate hook for the curved camera.
 */
using UnityEngine;


public interface ICurvedCameraComponent
{
    void OnCameraUpdate();
}
