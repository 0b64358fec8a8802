using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;
using UnityPromise;

namespace SocialGaming {

/// <summary>
/// JSON calls to the game server: each call posts its parameters as a JSON object to
/// serverUrl + uri and resolves with the JSON object of the reply. A reply carrying
/// { "error": "REASON" } (with any status) rejects with PuppyRestServerError; no connection or an
/// unreadable reply rejects with WWWClientError.
/// </summary>
public sealed class PuppyRest : MonoBehaviour {
	public string serverUrl;

	[SerializeField] private WWWClient client = null;

	/// <summary>
	/// The request is sent when the returned promise runs.
	/// </summary>
	public Promise<Dictionary<string, object>> Api(string uri, Dictionary<string, object> parameters) {
		var url  = serverUrl + uri;
		var body = Encoding.UTF8.GetBytes(Json.Serialize(parameters));
		var headers = new Dictionary<string, string> {
			{ "Content-Type", "application/json" },
		};

		return new Promise<Dictionary<string, object>>((resolve, reject) => {
			GetClient().Send(new WWW(url, body, headers), www => {
				var reply = ParseReply(www);

				object reason;
				if (reply != null && reply.TryGetValue("error", out reason) && reason != null) {
					reject(new PuppyRestServerError(reason.ToString()));
					return;
				}
				if (!string.IsNullOrEmpty(www.error)) {
					reject(new WWWClientError(www.error));
					return;
				}
				if (reply == null) {
					reject(new WWWClientError("unreadable reply from " + uri));
					return;
				}
				resolve(reply);
			});
		});
	}

	/// <summary>
	/// Null when the reply isn't a JSON object, such as an error page of a proxy.
	/// </summary>
	private static Dictionary<string, object> ParseReply(WWW www) {
		return Json.Deserialize(www.text) as Dictionary<string, object>;
	}

	private WWWClient GetClient() {
		if (client == null) {
			client = gameObject.AddComponent<WWWClient>();
		}
		return client;
	}
}

} // namespace SocialGaming
