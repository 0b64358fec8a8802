/*
 * Connects the game to the social gaming bridge. It logs login and logout, counts sent hearts, and
 * builds the map of completed levels to best scores that is sent to the server. When needed, it
 * asks the player to log in through a popup. UpdateProgressAndScores does nothing while logged
 * out. GetScoresWithLocalScore merges friend scores from the server with the player's own local
 * best.
 */
using System;
using System.Collections.Generic;
using Puppy;
using Puppy.WorldData;
using UnityPromise;
using SocialGaming;

public sealed class SocialGamingMediator {
	public SocialGamingMediator(IGamingBridge gamingBridge, WorldDataManager worldDataManager, PlayerStateManager playerStateManager) {
		gamingBridge_     = gamingBridge;
		worldDataManager_ = worldDataManager;
		playerStateManager_ = playerStateManager;

		gamingBridge.OnAuthStatusChanged += LogSocialGamingAuth;
		gamingBridge.OnHeartSent += GamingBridge_OnHeartSent;
	}

	private void GamingBridge_OnHeartSent(List<string> gameIds) {
		// ハートが0名に送られることは普通にあるので、送信数が0しかない場合はスキップ
		if (gameIds == null || gameIds.Count <= 0) {
			return;
		}

		RecordManager.Incremental("sentHearts", gameIds.Count);
	}

	// ログイン、ログアウトをログ収集に記録
	private void LogSocialGamingAuth() {
		// Runs on every auth change, so the login event carries the game id read after the change.
		if (gamingBridge_.IsAuthorized()) {
			var gameId = gamingBridge_.GetUserGameId();
			LogMediator.LogEvent("social", "login", gameId);
		} else {
			LogMediator.LogEvent("social", "logout");
		}
	}

	// 最初に呼び出される予定のメソッドです
	public Promise<object> Initialize() {
		return gamingBridge_.Initialize();
	}

	// 現在の状態をサーバーにアップデートします
	public Promise<object> UpdateProgressAndScores() {
		if (!gamingBridge_.IsAuthorized()) {
			return Promise.Null();
		}
		
		// Sends the whole map from CreateLevelIdAndScores in one reset call rather than level by
		// level.
		return gamingBridge_.ResetProgressAndScores(CreateLevelIdAndScores());
	}

	// ログイン認証をとります
	public Promise<object> Authorize() {
		return gamingBridge_.Authorize(CreateLevelIdAndScores());
	}

	// ログイン認証済みかどうかをチェック
	// . showLoginPopup がtrueの場合、ログインしていない場合はログイン確認ポップアップを出しています
	public bool CheckAuthorized(bool showLoginPopup = true) {
		if (gamingBridge_.IsAuthorized()) { return true; }
		if (showLoginPopup) {
			var popup = Popup<MessagePopup, MessagePopupProp>
				.Create()
				.AsPositive()
				.WithCancelButton()
				.SetMessage(Locale.Text("social_gaming.login_facebook_msg"))
				.SetOk(Locale.Text("social_gaming.login_facebook_btn"))
				.SetOnOk(() => {
					// Authorization starts only when OK is tapped, with a spinner and error
					// messages; by then CheckAuthorized has already returned false.
					Authorize().WithSpinner().HandleErrorMessages().Run();
				});
			popup.Open();
		}
		
		return false;
	}

	// クリア時にベストスコアを保存
	// スコアをクエリしていないフレンドがいる状況で、ベストではないクリアをしてしまうと、
	// 「いまクリア済みで友達スコアで一番低いスコア + ローカルバックアップデータ」しか入っていない→「さっきクリアで友達
	// に大きく引き離される」という状況になってしまうため、サーバ通信をはさめるタイミングではローカルがベストが保証される
	public Promise<List<ScoreInfo>> GetScoresWithLocalScore(LevelId levelId) {
		var gameService = playerStateManager_.GetService<PlayerGameService>();
		var levelState  = gameService.GetLevelState(levelId);

		var userGameId = gamingBridge_.GetUserGameId();
		return new Promise<List<ScoreInfo>>((resolve, reject) => {
			var result = new List<ScoreInfo>();
			gamingBridge_.GetFriendScores(levelId.ToResourceIdentifier())
				.Then(x => result.AddRange(x))
				.Finally(() => {
					if (levelState.IsCompleted) {
						// The local best is appended, so the player's entry reflects this device's
						// best even if the server has not yet received it.
						result.Add(new ScoreInfo {
							gameId = userGameId,
							score  = levelState.bestScore,
						});
					}
					resolve(result);
				})
				.WithTimeout(5f)
				.Run();
		});
	}

	private Dictionary<string, int> CreateLevelIdAndScores() {
		var gameService = playerStateManager_.GetService<PlayerGameService>();
		var result = new Dictionary<string, int>();
		List<LevelData> allLevelDatas = worldDataManager_.AllLevelDatas;
		for (int i = 0; i < allLevelDatas.Count; ++i) {
			var data = allLevelDatas[i];
			var levelId = data.GetLevelId();
			var levelState = gameService.GetLevelState(levelId);
			// 未クリア時はスコアがないので送信しません
			if (!levelState.IsCompleted) {
				continue;
			}
			// Example: level A cleared with a best of 1200 and level B not cleared give a map
			// holding only A's identifier with 1200.
			result[levelId.ToResourceIdentifier()] = levelState.bestScore;
		}
		return result;
	}

	private readonly SocialGaming.IGamingBridge gamingBridge_;
	private readonly WorldDataManager worldDataManager_;
	private readonly PlayerStateManager playerStateManager_;
}
