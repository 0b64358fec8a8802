using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// canvas 의 z 값을 역순으로 되돌림 (default는 복잡...)
/// </summary>
[RequireComponent(typeof(Canvas))]
public class EvledorGraphicRaycaster : GraphicRaycaster {

    private Transform canvasTr_;

    private Transform CanvasTr {
        get {
            return canvasTr_ ?? (canvasTr_ = ((Canvas)GetComponent<Canvas>()).transform);
        }
    }

    /// <summary>
    /// Canvases nearer the camera (smaller z) get higher priority. Example: z = -0.5 gives 50.
    /// </summary>
    public override int renderOrderPriority {
        get {
            return (int)(-CanvasTr.position.z * 100);
        }
    }
}
