/*
 * Game event listener that receives the CheckpointFlatObject on each checkpoint touch.
 */
using UnityEngine;

/// per umbrella type
public interface ICheckpointEvent : IEventBase, IGameEvent
{
    void OnCheckpointTouched(CheckpointFlatObject checkpoint);
}
