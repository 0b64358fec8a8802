/*
 * Describes normal mode, which registers under PlayMode.NORMAL_MODE and supplies its localized
 * mission text.
 */
using UnityEngine;

//-----------------------------------------------------------------------------
// NormalModeInfo
//-----------------------------------------------------------------------------
public class NormalModeInfo : PlayModeInfoBase
{
	public NormalModeInfo()
		: base(PlayMode.NORMAL_MODE)
	{

	}

	public override string GetLocalizedMissionText()
	{
		return Locale.Text("play_mode_info.normal_mode_mission");
	}
}
