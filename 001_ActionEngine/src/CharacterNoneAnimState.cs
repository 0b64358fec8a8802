/// <summary>
/// Plays idle0 on entry and overrides exit and update with empty bodies, so this state never
/// requests another state itself.
/// </summary>
public class CharacterNoneAnimState : CharacterAnimationStateBase
{
    public override void OnEnter(object param)
    {
        base.OnEnter(param);
        Animator.Play("idle0", 0.2f);
    }

    public override void OnExit() { }
    public override void OnUpdate() { }
}
