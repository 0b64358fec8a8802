/// <summary>
/// Loads the "PlayRule" sheet into one shared PlayRule instance. For the premium version it then
/// loads "PlayRule.premium" over that instance, so the premium sheet's values take precedence.
/// </summary>
public sealed class PlayRuleDataProvider : DataProviderBase
{
	readonly PlayRule playRule_ = new PlayRule();


	public PlayRule PlayRule
	{
		get { return playRule_; }
	}


	public override void RefreshData(bool isPremiumVersion)
	{
		var dic = Datasheet.GetDictionary("PlayRule");
		playRule_.LoadOverwrite(dic);

		if (isPremiumVersion)
		{
			var overwriteDic = Datasheet.GetDictionary("PlayRule.premium");
			playRule_.LoadOverwrite(overwriteDic);
		}
	}
}
