/// <summary>
/// Turns a start time and a duration into progress: Start arms it, and each Update returns elapsed
/// time divided by duration, capped at 1, clearing IsActive once it passes 1.
/// </summary>
public class TimeInterpolator
{
    float duration_;
    float startTime_;
    bool active_;


    public bool IsActive { get { return active_; } }
    public float duration { get { return duration_; } }


    public void Start(float startTime, float duration)
    {
        startTime_ = startTime;
        duration_ = duration;
        active_ = true;
    }

    public void Stop()
    {
        active_ = false;
    }

    public float Update(float curTime)
    {
     
        // A zero or negative duration counts as finished at once, so there is no division by zero.
        if (duration_ <= 0)
        {
            active_ = false;
            return 1;
        }

        float elapseTime = curTime - startTime_;

        // A curTime before startTime gives a negative ratio, which is left as is.
        float ratio = elapseTime / duration_;
        if (ratio > 1)
        {
            ratio = 1;
            active_ = false;
        }

        return ratio;
    }
}
