/*
 * Draws a trail behind each drag. The begin event clears the trail and picks its color. Each drag
 * and end event feeds the screen point to a velocity tracker and adds it to the trail in world
 * space together with the tracked speed. trackingDragEvent switches off all three handlers.
 */
using UnityEngine;

[RequireComponent(typeof(TouchControlRecognizer))]
public sealed class DragTrailController : MonoBehaviour, IJustDragEvent
{
    public static DragTrailController Instance { get; private set; }
    public DragTrail DragTrail { get { return dragTrail; } }

    [SerializeField]
    DragTrail dragTrail;
    [SerializeField]
    Camera targetCamera;

    [SerializeField]
    Color enabledColor = Color.white;
    [SerializeField]
    Color disabledColor = Color.black;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        var r = GetComponent<TouchControlRecognizer>();
        r.Register<IJustDragEvent>(this);
    }

    public void StartDragTrail(bool useEnabledColor)
    {
        dragTrail.Clear();
        dragTrail.Color = useEnabledColor ? enabledColor : disabledColor;
    }

    public void AddDragTrail(Vector3 screenPos, float velocity)
    {
        var position = targetCamera.ScreenToWorldPoint(screenPos);
        // Z is flattened to 0 so that all trail points lie in one plane, whatever the camera's
        // depth.
        position.z = 0f;
        dragTrail.AddPoint(position, velocity);
    }

    readonly VelocityTracker veloTracker_ = new VelocityTracker();
    public bool trackingDragEvent = true;

    public void OnBegin(TouchEventData eventData)
    {
        if (!trackingDragEvent) return;

        var position = eventData.screenPosition;
        veloTracker_.Clear();
        veloTracker_.TrackWithUnityTime((Vector3)position);
        // If the event is already marked used when this runs, the trail is drawn in enabledColor;
        // otherwise disabledColor is used.
        StartDragTrail(eventData.Used);
    }

    public void OnDrag(TouchEventData eventData)
    {
        if (!trackingDragEvent) return;

        TrackVelocityAndAddDragTrail((Vector3)eventData.screenPosition);
    }

    public void OnEnd(TouchEventData eventData)
    {
        if (!trackingDragEvent) return;

        TrackVelocityAndAddDragTrail((Vector3)eventData.screenPosition);
    }

    void TrackVelocityAndAddDragTrail(Vector3 screenPos)
    {
        veloTracker_.TrackWithUnityTime(screenPos);
        // The squared speed is what gets passed as velocity.
        AddDragTrail(screenPos, veloTracker_.GetVelocity().sqrMagnitude);
    }
}
