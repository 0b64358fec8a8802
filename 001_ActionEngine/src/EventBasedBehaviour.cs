using UnityEngine;

/// <summary>
/// Base of the components that take part in the game's events as listeners (IEventBase
/// interfaces); they register themselves with the registry they belong to.
/// </summary>
public abstract class EventBasedBehaviour : MonoBehaviour
{
}
