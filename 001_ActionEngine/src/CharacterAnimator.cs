using UnityEngine;

/// <summary>
/// Plays the mascot model's clips for the character's animation states and remembers the last
/// clip asked for, so it can be replayed when the model shows again.
/// </summary>
public sealed class CharacterAnimator
{
    public Animation animation_;

    string lastClipName_;

    /// <summary>
    /// Fades into the clip at the given speed; a clip already playing goes on unless restart asks
    /// to play it from its start.
    /// </summary>
    public void Play(string clipName, float fadeLength, float speed = 1f, bool restart = false)
    {
        lastClipName_ = clipName;
        if (animation_ == null)
        {
            return;
        }
        var state = animation_[clipName];
        if (state != null)
        {
            state.speed = speed;
        }
        if (restart)
        {
            animation_.Stop(clipName);
        }
        animation_.CrossFade(clipName, fadeLength);
    }

    public bool IsPlaying()
    {
        return animation_ != null && animation_.isPlaying;
    }

    public string GetLastClipName()
    {
        return lastClipName_;
    }

    public AnimationState GetState(string clipName)
    {
        return animation_ == null ? null : animation_[clipName];
    }

    public void Replay()
    {
        if (animation_ != null && lastClipName_ != null)
        {
            animation_.Play(lastClipName_);
        }
    }
}
