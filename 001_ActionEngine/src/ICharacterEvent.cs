/*
 * Game event listener notified when the character becomes stable.
 */
using UnityEngine;

public interface ICharacterEvent : IEventBase, IGameEvent
{
    void OnCharacterGotStable();
}
