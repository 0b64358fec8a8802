using UnityEngine;

/// <summary>
/// What the character's animation states read each frame, filled by Character.
/// </summary>
public sealed class CharacterAnimationStateData
{
    public bool isActorGrounded;
    public float controlDirection;
    public Vector3 position;
    public float oldVPos;
    public float vPos;
    public float vSpeed;
    public bool flying;
    public bool isStepping;
    public bool isActorMoving;
    public bool hasVerticalForce;
}
