/*
 * Game event listener told which SkillControlBase was used.
 */
using UnityEngine;

public interface ISkillControlEvent : IEventBase, IGameEvent
{
    void OnSkillUsed(SkillControlBase skillControl);
}
