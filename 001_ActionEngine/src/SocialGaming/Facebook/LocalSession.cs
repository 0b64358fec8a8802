/*
 * Keeps the logged-in player's session on the device: their game id, names and profile picture
 * URLs keyed by game id, the game ids of friends, and the index of the last read inbox post.
 * Fields live in memory and reach MiscPref only on Save, except in Clear, which saves at once.
 * Load replaces the memory copy with stored values or empty defaults. Facebook ids are turned into
 * game ids with FacebookGamingBridgeUtility.ToGameId before they are used as keys.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SocialGaming.Facebook {
// 端末上に保存されるユーザーセッション情報
public sealed class LocalSession {
    public LocalSession(MiscPref miscPref) {
        miscPref_ = miscPref;
    }

    // 保存されているデータをロード
    public void Load() {
        // Missing entries give a null game id, empty collections and -1 for the post index, the
        // same values a fresh instance starts with.
        userGameId_    = miscPref_.GetStringValue(P_USER_GAME_ID, null);
        names_         = miscPref_.GetDictionaryValue(P_NAMES, new Dictionary<string, object>());
        profileUrls_   = miscPref_.GetDictionaryValue(P_PROFILE_URLS, new Dictionary<string, object>());
        friendGameIds_ = miscPref_.GetListValue(P_FRIEND_GAME_IDS, new List<object>());
        lastPostIdx_   = miscPref_.GetIntValue(P_LAST_POST_IDX, -1);
    }

    // オンメモリのデータを保存する
    public void Save() {
        miscPref_.SetValue(P_USER_GAME_ID, userGameId_);
        miscPref_.SetValue(P_NAMES, names_);
        miscPref_.SetValue(P_PROFILE_URLS, profileUrls_);
        miscPref_.SetValue(P_FRIEND_GAME_IDS, friendGameIds_);
        miscPref_.SetValue(P_LAST_POST_IDX, lastPostIdx_);
    }

    // 保存されているデータをクリアする
    public void Clear() {
        // Clears the memory copy and then writes the emptied values, so the stored session is
        // wiped too.
        userGameId_ = null;
        names_.Clear();
        profileUrls_.Clear();
        friendGameIds_.Clear();
        lastPostIdx_ = -1;
        Save();
    }

    // ゲーム内のユーザーIDを返す
    public string GetUserGameId() {
        return userGameId_;
    }

    // 自分自身のFB情報を登録する
    public void SetMe(FbUser me) {
        userGameId_ = FacebookGamingBridgeUtility.ToGameId(me.id);
        // Also stores the player's own name and picture URL, so GetName and GetProfilePictureUrl
        // work for the player's id as they do for friends.
        AddNameAndProfilePictureUrl(me.id, me.name);
    }

    // 登録済みフレンドをクリアする
    public void ClearFriends() {
        friendGameIds_.Clear();
    }

    // フレンドを登録する
    public void AddFriend(FbUser friend) {
        var gameId = FacebookGamingBridgeUtility.ToGameId(friend.id);
        // Friends are appended without checking the list, so to rebuild it ClearFriends must come
        // first or ids appear twice; names and URLs are overwritten per key instead.
        friendGameIds_.Add(gameId);
        AddNameAndProfilePictureUrl(friend.id, friend.name);
    }

    // 登録済みフレンドのゲーム内ユーザーIDリストを返す
    public List<object> GetFriendGameIds() {
        // Returns the live list, not a copy, so changes made by the caller alter the session.
        return friendGameIds_;
    }

    // ユーザーIDから登録済みユーザー名を返す
    public string GetName(string gameId) {
        if (gameId == null) { return null; }
        object o;
        // An unknown id leaves o null, so the method returns null rather than throwing.
        names_.TryGetValue(gameId, out o);
        return (string)o;
    }

    public string GetProfilePictureUrl(string gameId) {
        if (gameId == null) { return null; }
        object o;
        profileUrls_.TryGetValue(gameId, out o);
        return (string)o;
    }

    // 最後に読んだメッセージのインデックスを返す
    public int GetLastPostIdx() {
        return lastPostIdx_;
    }

    // 最後に読んだメッセージのインデックスを進める
    public void SetLastPostIdx(int postIdx) {
        // The index only moves forward: with 5 stored, SetLastPostIdx(3) keeps 5 and
        // SetLastPostIdx(8) stores 8.
        lastPostIdx_ = Mathf.Max(postIdx, lastPostIdx_);
    }

    // ユーザー名とプロフィール画像URLを追加する
    private void AddNameAndProfilePictureUrl(string fbId, string name) {
        var gameId = FacebookGamingBridgeUtility.ToGameId(fbId);
        names_[gameId] = name;
        // The URL is built from the Facebook id, not the game id, because GetProfilePictureUrl
        // takes an fbId.
        profileUrls_[gameId] = InternalFacebook.GetProfilePictureUrl(fbId);
    }


    // セッションのキャッシュ
    private string userGameId_ = null;
    private Dictionary<string, object> names_ = new Dictionary<string, object>();
    private Dictionary<string, object> profileUrls_ = new Dictionary<string, object>();
    private List<object> friendGameIds_ = new List<object>();
    private int lastPostIdx_ = -1;

    /// <summary>
    /// Key names under which Save and Load keep each field in MiscPref.
    /// </summary>
    private const string P_USER_GAME_ID = "fb.session.userGameId";
    private const string P_NAMES        = "fb.session.names";
    private const string P_PROFILE_URLS = "fb.session.profileUrls";
    private const string P_FRIEND_GAME_IDS = "fb.session.friendGameIds";
    private const string P_LAST_POST_IDX = "fb.session.lastPostIdx";
    private readonly MiscPref miscPref_;
}

} // namespace SocialGaming.Facebook
