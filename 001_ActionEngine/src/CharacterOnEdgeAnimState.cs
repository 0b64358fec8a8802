/// <summary>
/// Stores the control direction on entry and returns to idle when input points in a different
/// nonzero direction. For example, after entering at 1, pressing -1 leaves, but releasing to 0 does
/// not.
/// </summary>
public class CharacterOnEdgeAnimState : CharacterAnimationStateBase
{
    private float initialDirection_;

    public override void OnEnter(object param)
    {
        base.OnEnter(param);

        initialDirection_ = Data.controlDirection;
    }

    public override void OnUpdate()
    {
        var dir = Data.controlDirection;
        if (dir != 0 && initialDirection_ != dir)
        {
            SetState<CharacterIdleAnimState>();
        }
    }
}
