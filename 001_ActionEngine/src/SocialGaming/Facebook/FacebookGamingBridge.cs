using System;
using System.Collections.Generic;
using Backpack;
using Facebook.Unity;
using UnityPromise;

namespace SocialGaming.Facebook {

/// <summary>
/// Social play signed in with Facebook: Facebook gives the player and the friends, the game server
/// (GamingService) keeps progress, scores and the inbox, and LocalSession remembers the signed-in
/// player, names and pictures on the device.
/// </summary>
public sealed class FacebookGamingBridge : IGamingBridge {
    public event Action OnAuthStatusChanged;
    public event Action OnInboxUpdated;
    public event Action<List<string>> OnHeartSent;

    public FacebookGamingBridge(GamingService gamingService) {
        gamingService_ = gamingService;
    }

    /// <summary>
    /// Starts Facebook and resumes the saved sign-in when Facebook still has the player logged in.
    /// </summary>
    public Promise<object> Initialize() {
        return facebook_.InitFb()
            .Then(() => {
                var token = facebook_.GetCurrentToken();
                if (token != null && GetSession().GetUserGameId() != null) {
                    gamingService_.SetFbToken(token.TokenString);
                    SetAuthorized(true);
                }
            })
            .AsNull();
    }

    /// <summary>
    /// Logs in to Facebook, stores the player and the friends, and sends the given best scores to
    /// the server. A login the player cancels resolves and leaves the player signed out.
    /// </summary>
    public Promise<object> Authorize(Dictionary<string, int> levelIdAndScores) {
        return facebook_.InitFb()
            .Then(x => facebook_.LoginFb())
            .Then(token => {
                if (token == null) {
                    return Promise.Null();
                }
                return SignIn(token, levelIdAndScores);
            })
            .AsNull();
    }

    private Promise<object> SignIn(AccessToken token, Dictionary<string, int> levelIdAndScores) {
        gamingService_.ClearAllTokens();
        gamingService_.SetFbToken(token.TokenString);

        return facebook_.FetchMe()
            .Then(me => {
                if (me == null) {
                    return Promise.Reject<object>(new SocialGamingError(SocialGamingErrors.FB_ERROR));
                }
                return facebook_.FetchFriends()
                    .Then(friends => StoreSession(me.Value, friends))
                    .AsNull();
            })
            .Then(x => gamingService_.ResetProgressAndScores(levelIdAndScores))
            .Then(() => SetAuthorized(true))
            .AsNull();
    }

    private void StoreSession(FbUser me, List<FbUser> friends) {
        var session = GetSession();
        session.Clear();
        session.SetMe(me);
        if (friends != null) {
            for (int i = 0; i < friends.Count; ++i) {
                session.AddFriend(friends[i]);
            }
        }
        session.Save();
    }

    public Promise<object> Deauthorize() {
        return Promise.Action(() => {
            facebook_.Logout();
            gamingService_.ClearAllTokens();
            GetSession().Clear();
            SetAuthorized(false);
        });
    }

    public string GetName(string gameId) {
        return GetSession().GetName(gameId);
    }

    /// <summary>
    /// Null while signed out.
    /// </summary>
    public string GetUserGameId() {
        return authorized_ ? GetSession().GetUserGameId() : null;
    }

    public string GetProfilePictureUrl(string gameId) {
        return GetSession().GetProfilePictureUrl(gameId);
    }

    public bool IsAuthorized() {
        return authorized_;
    }

    public Promise<object> CheckHealth() {
        return gamingService_.CheckHealth();
    }

    public Promise<object> UpdateProgressAndScore(string levelId, int score) {
        return gamingService_.UpdateProgressAndScore(levelId, score);
    }

    public Promise<object> ResetProgressAndScores(Dictionary<string, int> levelIdAndScores) {
        return gamingService_.ResetProgressAndScores(levelIdAndScores);
    }

    /// <summary>
    /// hasNewPost tells whether the server has a post newer than the last one listed here.
    /// </summary>
    public Promise<InboxStatus> GetInboxStatus() {
        return gamingService_.GetInboxStatus()
            .Then(status => {
                status.hasNewPost = status.lastPostIdx > GetSession().GetLastPostIdx();
                return status;
            });
    }

    public Promise<List<ScoreInfo>> GetFriendScores(string levelId) {
        return gamingService_.GetFriendScores(levelId, GetSession().GetFriendGameIds());
    }

    public Promise<List<ProgressInfo>> GetProgresses() {
        return gamingService_.GetProgresses(GetSession().GetFriendGameIds());
    }

    /// <summary>
    /// Listing the posts marks them as seen (GetInboxStatus then has no new post).
    /// </summary>
    public Promise<List<PostInfo>> GetPosts() {
        return gamingService_.GetPosts()
            .Then(posts => {
                var session = GetSession();
                for (int i = 0; i < posts.Count; ++i) {
                    session.SetLastPostIdx(posts[i].idx);
                }
                session.Save();
                RaiseInboxUpdated();
                return posts;
            });
    }

    public Promise<object> ReadPost(int idx) {
        return gamingService_.ReadPost(idx)
            .Then(() => RaiseInboxUpdated())
            .AsNull();
    }

    public Promise<object> DeletePost(int idx) {
        return gamingService_.DeletePost(idx)
            .Then(() => RaiseInboxUpdated())
            .AsNull();
    }

    /// <summary>
    /// Null receivers send to every friend. Resolves true once the server has taken the hearts;
    /// with no friend to send to it rejects with the "no available friend" error.
    /// </summary>
    public Promise<bool> SendHeart(List<string> receiverIds = null, int readPostIdx = -1) {
        var ids = receiverIds ?? GetFriendIds();
        if (ids.Count <= 0) {
            return Promise.Reject<bool>(StateOperationException.Create(OpErrorCodes.ERROR_NO_AVAILABLE_FRIEND));
        }
        return gamingService_.SendHeart(ids, readPostIdx)
            .Then(x => {
                if (OnHeartSent != null) {
                    OnHeartSent(ids);
                }
                return true;
            });
    }

    public Promise<bool> SendHeartRequest(List<string> receiverIds = null) {
        var ids = receiverIds ?? GetFriendIds();
        if (ids.Count <= 0) {
            return Promise.Reject<bool>(StateOperationException.Create(OpErrorCodes.ERROR_NO_AVAILABLE_FRIEND));
        }
        return gamingService_.SendHeartRequest(ids)
            .Then(x => true);
    }

    public Promise<bool> SendKey(string levelId, List<string> receiverIds = null, int readPostIdx = -1) {
        var ids = receiverIds ?? GetFriendIds();
        if (ids.Count <= 0) {
            return Promise.Reject<bool>(StateOperationException.Create(OpErrorCodes.ERROR_NO_AVAILABLE_FRIEND));
        }
        return gamingService_.SendKey(levelId, ids, readPostIdx)
            .Then(x => true);
    }

    public Promise<bool> SendKeyRequest(string levelId, List<string> receiverIds = null) {
        var ids = receiverIds ?? GetFriendIds();
        if (ids.Count <= 0) {
            return Promise.Reject<bool>(StateOperationException.Create(OpErrorCodes.ERROR_NO_AVAILABLE_FRIEND));
        }
        return gamingService_.SendKeyRequest(levelId, ids)
            .Then(x => true);
    }

    public Promise<List<string>> GetRecentlySentIds(string postTitle) {
        return gamingService_.GetRecentlySentIds(postTitle);
    }

    private List<string> GetFriendIds() {
        var friendGameIds = GetSession().GetFriendGameIds();
        var ids = new List<string>(friendGameIds.Count);
        for (int i = 0; i < friendGameIds.Count; ++i) {
            ids.Add((string)friendGameIds[i]);
        }
        return ids;
    }

    /// <summary>
    /// The session lives in MiscPref, so it is read on first use, after the preferences are loaded.
    /// </summary>
    private LocalSession GetSession() {
        if (session_ == null) {
            var miscPref = Locator.Resolve<PreferencesManager>().GetPref<MiscPref>();
            session_ = new LocalSession(miscPref);
            session_.Load();
        }
        return session_;
    }

    private void SetAuthorized(bool authorized) {
        if (authorized_ == authorized) {
            return;
        }
        authorized_ = authorized;
        if (OnAuthStatusChanged != null) {
            OnAuthStatusChanged();
        }
    }

    private void RaiseInboxUpdated() {
        if (OnInboxUpdated != null) {
            OnInboxUpdated();
        }
    }

    private readonly GamingService gamingService_;
    private readonly InternalFacebook facebook_ = new InternalFacebook();
    private LocalSession session_;
    private bool authorized_;
}

} // namespace SocialGaming.Facebook
