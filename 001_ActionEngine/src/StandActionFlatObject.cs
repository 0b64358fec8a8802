/// <summary>
/// Routes block collisions to OnStandAction, passing on only actors that have a Character component
/// and are standing; all others return false without calling it.
/// </summary>
public abstract class StandActionFlatObject : ActionFlatObject
{
	protected abstract bool OnStandAction(Character character);

	protected override void OnInit()
	{
		base.OnInit();
		block.onCollideWithActor = OnCollideWithActor;
	}

	public bool OnCollideWithActor(ActorMovement actor)
	{
		var character = actor.GetComponent<Character>();
		if (character == null)
			return false;
		if (!character.IsActorStanding)
			return false;

		return OnStandAction(character);
	}
}
