/*
 * Client for the game's own social server, covering leaderboard scores, inbox posts, player
 * progress and sending hearts and keys. Every call goes through CallApi, which adds the api
 * version, app version and any Facebook and user tokens to the parameters, then sends them through
 * the PuppyRest component. CallApi also keeps the userToken the server returns for later calls.
 * Friend scores and progress responses are cached for 300 seconds, keyed by path and parameters. A
 * cached entry is returned at once, and an expired one also starts a refresh in the background.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityPromise;
using MiniJSON;

namespace SocialGaming {

public sealed class GamingService : MonoBehaviour {
	/// <summary>
	/// Sent as "apiVersion" with every request; being static, it is shared by all instances.
	/// </summary>
	public static string apiVersion = "1.0.0";
	public void SetServerUrl(string url) {
		rest.serverUrl = url;
	}
	public void SetAppVersion(string appVersion) {
		appVersion_ = appVersion;
	}

	public void SetFbToken(string fbToken) {
		fbToken_ = fbToken;
	}
	public void ClearAllTokens() {
		// Until a server response supplies a new userToken, requests carry neither token.
		fbToken_    = null;
		userToken_  = null;
	}


	public Promise<object> CheckHealth() {
		return CallApi("/health_from_app").AsNull();
	}

	public Promise<object> ResetProgressAndScores(Dictionary<string, int> levelIdAndScores) {
		var parameters = new Dictionary<string, object> {
			{ "levelIdAndScores", levelIdAndScores },
		};
		return CallApi("/leaderboard/reset_progress_scores", parameters).AsNull();
	}

	public Promise<object> UpdateProgressAndScore(string levelId, int score) {
		var parameters = new Dictionary<string, object> {
			{ "levelId", levelId },
			{ "score", score },
		};
		return CallApi("/leaderboard/update_progress_score", parameters).AsNull();
	}

	public Promise<List<ScoreInfo>> GetFriendScores(string levelId, List<object> gameIds) {
		var parameters = new Dictionary<string, object> {
			{ "levelId", levelId },
			{ "friendGameIds", gameIds }
		};
		var promise = CallApi("/leaderboard/friend_scores", parameters, LEADERBOARD_CACHE_AGE_SEC);
		return promise.Then(x => {
			// A response without "scores" resolves null; entries missing gameId or score become
			// "unknown" and 0.
			var list = x.GetValue<List<object>>("scores", null);
			if (list == null) {
				return null;
			}
			var scores = new List<ScoreInfo>();
			for (int i = 0; i < list.Count; ++i) {
				var dic = list[i] as Dictionary<string, object>;
				if (dic == null) {
					continue;
				}
				var scoreInfo = new ScoreInfo {
					gameId = dic.GetValue("gameId", "unknown"),
					score  = dic.GetValue("score", 0),
				};
				scores.Add(scoreInfo);
			}
			return scores;
		});
	}

	public Promise<InboxStatus> GetInboxStatus() {
		return CallApi("/inbox/status").Then(x => {
			// Missing fields default to 0 unread and lastPostIdx -1, the same starting value
			// LocalSession uses.
			var unreadCount = x.GetValue("unreadCount", 0);
			var lastPostIdx = x.GetValue("lastPostIdx", -1);
			return new InboxStatus {
				unreadCount = unreadCount,
				lastPostIdx = lastPostIdx,
			};
		});
	}

	public Promise<List<PostInfo>> GetPosts() {
		// 未読のみにしたいが、ページネーションと関係するので、全て取得する
		return CallApi("/inbox/list").Then(x => {
			var posts = x.GetList("posts");
			var infos = new List<PostInfo>();
			if (posts == null) {
				// A response without "posts" gives an empty list rather than null.
				return infos;
			}
			for (int i = 0; i < posts.Count; ++i) {
				var post = posts[i] as Dictionary<string, object>;
				if (post == null) {
					continue;
				}
				infos.Add(PostInfo.FromDictionary(post));
			}
			return infos;
		});
	}

	public Promise<object> ReadPost(int idx) {
		var parameters = new Dictionary<string, object> {
			{"postIdx", idx}
		};
		return CallApi("/inbox/read", parameters).AsNull();
	}
	public Promise<object> DeletePost(int idx) {
		var parameters = new Dictionary<string, object> {
			{"postIdx", idx}
		};
		return CallApi("/inbox/delete", parameters).AsNull();
	}

	public Promise<List<ProgressInfo>> GetProgresses(List<object> gameIds) {
		var parameters = new Dictionary<string, object> {
			{ "gameIds", gameIds }
		};
		var promise = CallApi("/progress/get_progresses", parameters, PROGRESS_CACHE_AGE_SEC);
		return promise.Then(x => {
			var dics = x.GetList("progresses");
			var infos = new List<ProgressInfo>();
			for (int i = 0; i < dics.Count; ++i) {
				// Entries that are not dictionaries are skipped.
				var dic = dics[i] as Dictionary<string, object>;
				if (dic == null) {
					continue;
				}
				infos.Add(ProgressInfo.FromDictionary(dic));
			}
			return infos;
		});
	}

	public Promise<object> SendHeart(List<string> receiverIds, int readPostIdx = -1) {
		var parameters = new Dictionary<string, object> {
			{ "receiverIds", receiverIds },
			{ "readPostIdx", readPostIdx },
		};
		return CallApi("/social/send_heart", parameters).AsNull();
	}
	public Promise<object> SendHeartRequest(List<string> receiverIds) {
		var parameters = new Dictionary<string, object> {
			{ "receiverIds", receiverIds },
		};
		return CallApi("/social/send_heart_req", parameters).AsNull();
	}

	public Promise<object> SendKey(string levelId, List<string> receiverIds, int readPostIdx = -1) {
		var parameters = new Dictionary<string, object> {
			{ "levelId", levelId },
			{ "receiverIds", receiverIds },
			{ "readPostIdx", readPostIdx },
		};
		return CallApi("/social/send_key", parameters).AsNull();
	}
	public Promise<object> SendKeyRequest(string levelId, List<string> receiverIds) {
		var parameters = new Dictionary<string, object> {
			{ "levelId", levelId },
			{ "receiverIds", receiverIds },
		};
		return CallApi("/social/send_key_req", parameters).AsNull();
	}

	public Promise<List<string>> GetRecentlySentIds(string postTitle) {
		var parameters = new Dictionary<string, object> {
			{ "postTitle", postTitle },
		};
		var promise = CallApi("/social/get_cooling_time_ids", parameters);
		return promise.Then(x => {
			var ids = x.GetList("ids");
			// ToGeneric<string> turns the untyped JSON list into a list of strings.
			return ids.ToGeneric<string>();
		});
	}

	private Promise<Dictionary<string, object>> CallApi(
			string uri,
			Dictionary<string, object> parameters = null,
			int cacheAge_sec = 0) {
		// The caller's dictionary is modified in place: the version and token keys are written
		// into the dictionary passed in.
		if (parameters == null) {
			// nullだとapiVersion等を追加したくても追加のしようが無いので、空への参照にしておく
			parameters = new Dictionary<string, object>();
		}
		parameters["apiVersion"] = apiVersion;
		parameters["appVersion"] = appVersion_;
		if (fbToken_ != null) {
			parameters["fbToken"] = fbToken_;
		}
		if (userToken_ != null) {
			parameters["userToken"] = userToken_;
		}

		// The key joins the path and the serialized parameters, tokens included, so the same
		// request made with a different userToken or app version is cached separately.
		var cacheKey = uri + "\n" + Json.Serialize(parameters);
		var promise = ((Promise<Dictionary<string, object>>)rest.Api(uri, parameters)).Then((Dictionary<string, object> result) => {
			if (result != null && result.ContainsKey("userToken")) {
				// The server may return a new userToken in any response; storing it here sends it
				// with every following call.
				userToken_ = result.GetValue("userToken", (string)null);
			}

			// キャッシュ期間が指定されていればレスポンスをキャッシュする
			if (cacheAge_sec > 0) {
				UpdateResponseCache(cacheKey, result, cacheAge_sec);
			}
		});

		// promise内容をキャッシュからさらにコールバックを呼ぶ形で復元できるのだが、それは構造が複雑すぎるので取りやめて、キャッシュをそのまま返す
		var cached = GetResponseCache(cacheKey);
		// On a hit, the network promise is built but runs only if the entry has expired, so a
		// fresh entry costs no request.
		if (cached.HasValue) {
			var cache         = cached.Value;
			var isExpired     = DateTime.UtcNow > cache.expire_utc;
			// キャッシュが失効したら次の内容の取得を開始しておく、が、古いものを即座に返す
			if (isExpired) {
				// The refresh runs detached; its result only updates the cache and userToken,
				// while the caller receives the stale contents now.
				promise.Run();
			}
			return Promise.Resolve(cache.contents as Dictionary<string, object>);
		}
		// On a miss the promise is returned without being started, so the caller must Run it,
		// directly or through a chain.
		return promise;
	}

	/// <summary>
	/// Cache entry holding the time after which it counts as expired and the response dictionary,
	/// stored as object.
	/// </summary>
	public struct CachedData {
		public DateTime expire_utc;
		public object   contents;
	}
	private CachedData? GetResponseCache(string key) {
		CachedData entry;
		if (responseCache_.TryGetValue(key, out entry)) {
			return entry;
		}
		return null;
	}
	private void UpdateResponseCache(string key, object contents, int cacheAge_sec) {
		var entry = new CachedData {
			expire_utc  = DateTime.UtcNow.AddSeconds(cacheAge_sec).ToUniversalTime(),
			contents    = contents,
		};
		responseCache_[key] = entry;
	}

	private const int LEADERBOARD_CACHE_AGE_SEC = 300;
	private const int PROGRESS_CACHE_AGE_SEC = 300;

	/// <summary>
	/// PuppyRest instance assigned in the Unity inspector; every request goes through it.
	/// </summary>
	[SerializeField] private PuppyRest rest = null;
	private string appVersion_   = "0.0.0";
	private string fbToken_      = null;

	private string userToken_    = null;

	/// <summary>
	/// Entries are never removed; an expired one keeps being returned until a refresh overwrites
	/// it.
	/// </summary>
	private readonly Dictionary<string, CachedData> responseCache_ = new Dictionary<string, CachedData>();
}

} // namespace SocialGaming
