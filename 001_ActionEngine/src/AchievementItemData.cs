/*
 * Holds one achievement row from the data sheet. FromDictionary copies dictionary entries into the
 * public fields, passing 0 and false as the defaults for maxSteps and the two flags. The title and
 * description properties build locale keys from id.
 */
using System.Collections.Generic;

public sealed class AchievementItemData
{
	public string id;
	public string actionName;
	public string reward;
	public string googleId;
	public int maxSteps;
	public object payload;
	public bool isSocialOnly;
	public bool enabled;

	string titleId_;
	string descId_;

	public string LocalizedTitle
	{
		get
		{
			// The key is built on the first read only, so a later change to id keeps the old key.
			if (titleId_ == null)
			{
				titleId_ = "achievement." + id + "_name";
			}
			return Locale.Text(titleId_);
		}
	}
	public string LocalizedDescription
	{
		get
		{
			if (descId_ == null)
			{
				descId_ = "achievement." + id + "_desc";
			}
			return Locale.Text(descId_);
		}
	}

	public static AchievementItemData FromDictionary(Dictionary<string, object> dict)
	{
		return new AchievementItemData
		{
			id = dict.GetValue<string>("id"),
			actionName = dict.GetValue<string>("actionName"),
			reward = dict.GetValue<string>("reward"),
			googleId = dict.GetValue<string>("googleId"),
			maxSteps = dict.GetValue<int>("maxSteps", 0),
			payload = dict.GetValue<object>("payload"),
			isSocialOnly = dict.GetValue<bool>("isSocialOnly", false),
			enabled = dict.GetValue<bool>("enabled", false)
		};
	}
}
