/*
 * Maps "Character.*" action names to handlers. Each handler reads its argument from obj while the
 * sequence is built and appends a callback that acts on the scene's Character only when the
 * sequence reaches it. Two static lock fields keep LockInstances across sequences, so a later
 * sequence can release a lock an earlier one took.
 */
using UnityEngine;
using DG.Tweening;
using TinyJSON;

public static class CharacterActionExtension
{
    public static void Register()
    {
		ActionConverter.RegisterExtensionFunc("Character.SetOverlay", SetCharacterOverlay);
		ActionConverter.RegisterExtensionFunc("Character.SetAnimState", SetCharacterAnimState);
		ActionConverter.RegisterExtensionFunc("Character.SetGirlVisibility", SetGirlVisibility);
		ActionConverter.RegisterExtensionFunc("Character.MakeUncontrollable", MakeUncontrollable);
		ActionConverter.RegisterExtensionFunc("Character.MoveTo", MoveTo);
		ActionConverter.RegisterExtensionFunc("Character.MakeUnmovable", MakeUnmovable);
		ActionConverter.RegisterExtensionFunc("Character.SetViewVisibility", SetViewVisibility);
		ActionConverter.RegisterExtensionFunc("Character.SetPosition", SetPosition);
		ActionConverter.RegisterExtensionFunc("Character.Stop", Stop);
    }

	/// <summary>
	/// Shared by every MakeUncontrollable step. Each callback releases the lock it finds before
	/// storing a new one, so at most one lock from this handler is held at a time.
	/// </summary>
	private static LockInstance characeterControlLock_ = null;
	private static void SetCharacterOverlay(Sequence seq, ActionProps props, object obj)
	{
		bool f = props.GetBool(obj);
		if (f)
			seq.AppendCallback(() => { GameScene.instance.Character.MakeOverlay(); });
		else
			seq.AppendCallback(() => { GameScene.instance.Character.RestoreOverlay(); });
	}

	private static void SetCharacterAnimState(Sequence seq, ActionProps props, object obj)
	{
		// The state name is passed with null parameters and true as the last argument.
		string stateName = props.GetString(obj);
		seq.AppendCallback(() => { GameScene.instance.Character.SetAnimState(stateName, null, true); });
	}
	
	private static void SetGirlVisibility(Sequence seq, ActionProps props, object obj)
	{
		bool visible = props.GetBool(obj);
		seq.AppendCallback(() => { GameScene.instance.Character.GirlVisibility = visible; });
	}
	
	private static void MakeUncontrollable(Sequence seq, ActionProps props, object obj)
	{
		bool controllable = props.GetBool(obj);
		
		seq.AppendCallback(() => {
			if (characeterControlLock_ != null) characeterControlLock_.Release();
			// A true argument takes the lock returned by MakeMoveAndRotateUncontrollable. False
			// only releases the lock and leaves the field null.
			characeterControlLock_ = controllable ? GameScene.instance.Character.MakeMoveAndRotateUncontrollable() : null;
		});
	}
	
	private static void MoveTo(Sequence seq, ActionProps props, object obj)
	{
		// The Vector3 is converted to IntCoord when the sequence is built.
		IntCoord viewPos = new IntCoord(props.GetVector3(obj));
		// MoveTo and Stop capture the Character while building. The other handlers read
		// GameScene.instance.Character when their callback fires.
		Character chr = GameScene.instance.Character;
		seq.AppendCallback(() => {
			chr.TravelTo(viewPos, null, null);
		});
	}

	/// <summary>
	/// Works the same way as the control lock above, but for the lock returned by MakeUnmovable.
	/// </summary>
	private static LockInstance characterMovableLock_;
	private static void MakeUnmovable(Sequence seq, ActionProps props, object obj)
	{
		bool movable = props.GetBool(obj);

		seq.AppendCallback(() => {
			if (characterMovableLock_ != null) characterMovableLock_.Release();
			characterMovableLock_ = movable ? GameScene.instance.Character.MakeUnmovable() : null;
		});
	}

	private static void SetViewVisibility(Sequence seq, ActionProps props, object obj)
	{
		bool visible = props.GetBool(obj);
		seq.AppendCallback(() => { GameScene.instance.Character.SetViewVisibility(visible); });
	}
	
	private static void SetPosition(Sequence seq, ActionProps props, object obj)
	{
		Vector3 pos = props.GetVector3(obj);
		seq.AppendCallback(() => { GameScene.instance.Character.Position = pos; });
	}

	private static void Stop(Sequence seq, ActionProps props, object obj)
	{
		Character chr = GameScene.instance.Character;
		seq.AppendCallback(() => { chr.Stop(); });
	}
}
