/*
 * Map object marking a start spot and the character's facing direction.
 */
using UnityEngine;

public class StarterObject : MapObject
{
	public CharacterDirection characterDirection;
}
