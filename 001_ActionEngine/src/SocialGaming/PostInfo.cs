using System;
using System.Collections.Generic;

namespace SocialGaming {

/// <summary>
/// A post in the player's inbox, as the server lists it:
/// { "idx": 3, "senderId": "fb@1", "title": "heart", "payload": { ... }, "expiry_utc": ms since 1970 UTC }.
/// The title names the kind: "heart", "key", an item id, or a request ("heart_req", "key_req").
/// </summary>
public sealed class PostInfo {
	public int idx;
	public string senderId;
	public string title;
	public object payload;
	public DateTime expiry_utc;

	private const string REQUEST_SUFFIX = "_req";

	public bool IsRequest() {
		return title != null && title.EndsWith(REQUEST_SUFFIX, StringComparison.Ordinal);
	}

	public static PostInfo FromDictionary(Dictionary<string, object> dic) {
		object value;
		var info = new PostInfo();
		if (dic.TryGetValue("idx", out value) && value != null) {
			info.idx = Convert.ToInt32(value);
		}
		if (dic.TryGetValue("senderId", out value) && value != null) {
			info.senderId = value.ToString();
		}
		if (dic.TryGetValue("title", out value) && value != null) {
			info.title = value.ToString();
		}
		if (dic.TryGetValue("payload", out value)) {
			info.payload = value;
		}
		if (dic.TryGetValue("expiry_utc", out value) && value != null) {
			info.expiry_utc = ToUtc(value);
		}
		return info;
	}

	/// <summary>
	/// Milliseconds since 1970 UTC, or an ISO 8601 date text.
	/// </summary>
	private static DateTime ToUtc(object value) {
		var text = value as string;
		if (text != null) {
			return DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
		}
		var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return epoch.AddMilliseconds(Convert.ToDouble(value));
	}
}

} // namespace SocialGaming
