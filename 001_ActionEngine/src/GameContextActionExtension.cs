/*
 * Registers play-time pause and resume under both plain and "GameContext." names, plus a lock on
 * ClickAndGoController. Each handler only appends a callback, so the effect happens when the
 * sequence reaches it.
 */
using UnityEngine;
using DG.Tweening;
using TinyJSON;

public static class GameContextActionExtension
{
    public static void Register()
    {
		ActionConverter.RegisterExtensionFunc("PausePlayTime", PausePlayTime);
		ActionConverter.RegisterExtensionFunc("ResumePlayTime", ResumePlayTime);
		ActionConverter.RegisterExtensionFunc("GameContext.PausePlayTime", PausePlayTime);
		ActionConverter.RegisterExtensionFunc("GameContext.ResumePlayTime", ResumePlayTime);
		ActionConverter.RegisterExtensionFunc("ClickAndGoController.Lock", ClickAndGoController_Lock);
    }

	private static void PausePlayTime(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => { GameScene.instance.PausePlayTime(); });
	}

	private static void ResumePlayTime(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => { GameScene.instance.ResumePlayTime(); });
	}

	/// <summary>
	/// Its own static field, separate from the character extension's field of the same name. Each
	/// callback releases the held lock first, so true takes a fresh MakeDisable lock and false only
	/// releases it.
	/// </summary>
	private static LockInstance characeterControlLock_ = null;
	private static void ClickAndGoController_Lock(Sequence seq, ActionProps props, object obj)
	{
		bool f = props.GetBool(obj);
		
		seq.AppendCallback(() => {
			if (characeterControlLock_ != null) characeterControlLock_.Release();
			characeterControlLock_ = f ? ClickAndGoController.Instance.MakeDisable() : null;
		});
	}
}
