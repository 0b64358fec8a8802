/*
 * Builds one shared info object per mode on the first lookup, then returns them by mode.
 */
using System.Collections.Generic;

//-----------------------------------------------------------------------------
// PlayModeInfoProvider
//-----------------------------------------------------------------------------
public static class PlayModeInfoProvider
{
	static Dictionary<PlayMode,PlayModeInfoBase> infos_ = null;

	public static PlayModeInfoBase GetPlayModeInfo(PlayMode mode)
	{
		if (infos_ == null)
		{
			CreateInfoClasses();
		}

		// A mode with no registered info throws KeyNotFoundException; only normal and boss modes
		// are added.
		return infos_[mode];
	}

	static void AddPlayModeInfo(PlayModeInfoBase info)
	{
		// Dictionary.Add throws if two infos report the same Mode.
		infos_.Add(info.Mode, info);
	}

	static void CreateInfoClasses()
	{
		// create info classes for each mode.
		infos_ = new Dictionary<PlayMode,PlayModeInfoBase>();
		AddPlayModeInfo(new NormalModeInfo());
		AddPlayModeInfo(new BossModeInfo());
	}
}
