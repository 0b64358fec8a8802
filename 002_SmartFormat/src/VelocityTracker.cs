/*
 * Estimates a smoothed velocity from positions fed once per frame. The first call after Clear only
 * records the position, and each later call divides the movement by Time.deltaTime and blends the
 * current velocity toward that result.
 */
using UnityEngine;


public sealed class VelocityTracker
{
    bool hasTouched_ = false;


    Vector3 velocity_ = Vector3.zero;
    Vector3 oldPosition_ = Vector3.zero;
    Vector3 dampVelocity_ = Vector3.zero;



    public void TrackWithUnityTime(Vector3 position)
    {
        if(!hasTouched_)
        {
            oldPosition_ = position;
            hasTouched_ = true;
            return;
        }

        float dt = Time.deltaTime;
        if(dt <= 0f)
        {
            oldPosition_ = position;
            return;
        }

        Vector3 computedVelocity = (position - oldPosition_) / dt;
        // The blend weight is dt*15, e.g. about 0.25 per frame at 60 fps; Lerp clamps it to 1 on
        // long frames.
        velocity_ = Vector3.Lerp(velocity_, computedVelocity, dt * 15);

        oldPosition_ = position;
    }

    public void Clear()
    {
        velocity_ = Vector3.zero;
        dampVelocity_ = Vector3.zero;
        hasTouched_ = false;
    }

    public Vector3 GetVelocity()
    {
        return velocity_;
    }
}
