/// <summary>
/// 캐릭터가 올라가면 멈춤.
/// </summary>
public sealed class GumPlatform : BasePlatform
{
	/// <summary>
	/// Holds the lock taken for the last character that stood here; it is released when an actor
	/// leaves.
	/// </summary>
	LockInstance lockInst_;

    protected override void OnInit()
    {
        base.OnInit();
        PrimaryBlock.onActorStand += OnActorStand;
        PrimaryBlock.onActorExit += OnActorExit;
    }

    public void OnActorStand(ActorMovement actor)
    {
        var character = actor.GetComponent<Character>();
        // Actors without a Character, or with platform events turned off, are not stopped.
        if (character == null || !character.platformEventEnabled)
            return;

		character.Stop();
		lockInst_ = character.MakeMoveBlocked();

		RecordManager.Incremental("steppedOnGum", 1);
	}

    public void OnActorExit(ActorMovement actor)
    {
        var character = actor.GetComponent<Character>();
        if (character == null)
            return;

        // Nothing is released if no stand has taken a lock yet.
        if (lockInst_ != null)
            lockInst_.Release();
    }

}
