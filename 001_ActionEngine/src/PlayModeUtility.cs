//-----------------------------------------------------------------------------
// PlayModeUtility
//-----------------------------------------------------------------------------
public static class PlayModeUtility
{
	/// <summary>
	/// Only the string "X" maps to boss mode; any other value, null included, gives normal mode.
	/// </summary>
	public static PlayMode ParseStrToEnum(string modeChr)
	{
		if (modeChr == "X")
		{
			return PlayMode.BOSS_MODE;
		}
		else
		{
			return PlayMode.NORMAL_MODE;
		}
	}
}
