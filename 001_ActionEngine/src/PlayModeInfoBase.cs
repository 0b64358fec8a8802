//-----------------------------------------------------------------------------
// PlayModeInfoBase
//-----------------------------------------------------------------------------
public abstract class PlayModeInfoBase
{
	/// <summary>
	/// Mode is fixed here and used by PlayModeInfoProvider as the dictionary key.
	/// </summary>
	public PlayModeInfoBase(PlayMode mode)
	{
		Mode = mode;
	}

	public abstract string GetLocalizedMissionText();

	public PlayMode Mode
	{
		get;
		private set;
	}
}
