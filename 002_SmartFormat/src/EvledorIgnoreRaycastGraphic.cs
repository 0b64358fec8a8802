/*
 * Rejects every raycast location, so graphic raycasts never hit this object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ICanvasRaycastFilter를 완전히 삭제
/// </summary>
public class EvledorIgnoreRaycastGraphic : MonoBehaviour, ICanvasRaycastFilter {
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {
        return false;
    }
}
