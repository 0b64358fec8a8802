using System;
using System.Collections.Generic;

namespace SocialGaming {

/// <summary>
/// How far a friend got: { "gameId": "fb@1", "worldLevel": 12 }.
/// </summary>
public sealed class ProgressInfo {
	public string gameId;
	public int worldLevel;

	public static ProgressInfo FromDictionary(Dictionary<string, object> dic) {
		object value;
		var info = new ProgressInfo();
		if (dic.TryGetValue("gameId", out value) && value != null) {
			info.gameId = value.ToString();
		}
		if (dic.TryGetValue("worldLevel", out value) && value != null) {
			info.worldLevel = Convert.ToInt32(value);
		}
		return info;
	}
}

} // namespace SocialGaming
