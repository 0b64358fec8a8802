/// <summary>
/// Adds nothing of its own, so all its behaviour comes from CharacterAnimationStateBase.
/// </summary>
public class CharacterDyingAnimState : CharacterAnimationStateBase
{
}
