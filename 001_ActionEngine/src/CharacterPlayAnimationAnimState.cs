/// <summary>
/// Plays an animation named by the caller, so param must be a Param because it is cast and its
/// fields are read. Entry plays the animation at the given speed and makes the overlay, and exit
/// restores it. When the animator stops, isRunning_ lets the end handling run only once. It
/// switches to idle only if toIdle is set; otherwise the state stays put.
/// </summary>
public class CharacterPlayAnimationAnimState : CharacterAnimationStateBase
{
    public class Param
    {
        public string animationName;
        public float speed = 1f;
        public bool toIdle = true;
    }

    private Param p_;

    private bool isRunning_;

    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        p_ = (Param)param;

        Animator.Play(p_.animationName, 0.1f, p_.speed);
        isRunning_ = true;
        Character.MakeOverlay();
    }

    public override void OnExit()
    {
        base.OnExit();

        Character.RestoreOverlay();
    }

    public override void OnUpdate()
    {
        if (Animator.IsPlaying())
        {
            return;
        }

        if (isRunning_)
        {
            if (p_.toIdle)
            {
                SetState<CharacterIdleAnimState>();
            }
            isRunning_ = false;
        }
    }
}
