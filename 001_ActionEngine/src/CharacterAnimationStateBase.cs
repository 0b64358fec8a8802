using UnityEngine;

/// <summary>
/// A state of the character's animation state machine, which sits under the character's object:
/// it reads the frame's data that Character hands the machine and plays clips through the
/// character's animator.
/// </summary>
public abstract class CharacterAnimationStateBase : StateBehaviour
{
    Character character_;

    protected Character Character
    {
        get
        {
            if (character_ == null)
            {
                character_ = ((Component)Context).GetComponentInParent<Character>();
            }
            return character_;
        }
    }

    protected CharacterAnimator Animator
    {
        get { return Character.Animator; }
    }

    protected CharacterAnimationStateData Data
    {
        get { return (CharacterAnimationStateData)Context.Data; }
    }
}
