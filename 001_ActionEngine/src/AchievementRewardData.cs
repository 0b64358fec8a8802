using System.Collections.Generic;

/// <summary>
/// A row of the "AchievementRewardData" sheet: what claiming an achievement gives.
/// </summary>
public sealed class AchievementRewardData
{
	public int jewel;

	public static AchievementRewardData FromDictionary(Dictionary<string, object> dict)
	{
		return new AchievementRewardData
		{
			jewel = dict.GetValue<int>("jewel", 0)
		};
	}
}
