/*
 * Wraps the Facebook Unity SDK calls the game needs (init, read-permission login, profile and
 * friend queries, app requests and their cleanup, logout) as promises. Each SDK callback becomes a
 * resolve or a reject, and SDK errors are rejected as SocialGamingError with "FB_ERROR" or
 * "FB_AUTH_ERROR". A user who cancels a dialog does not cause a failure: the promise resolves with
 * null instead. InitFb is meant to run first and the Graph requests after a login has succeeded.
 * The only state kept is whether initialization was already started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityPromise;
using Facebook.Unity;

namespace SocialGaming.Facebook {

// FacebookのAPI
// . リクエストはログイン後に送ること
internal class InternalFacebook {
    public const string PERMISSION_PUBLIC_PROFILE = "public_profile";
    public const string PERMISSION_USER_FRIENDS = "user_friends";

    /// <summary>
    /// Set as soon as InitFb is first called, before the SDK finishes, so later calls return
    /// Promise.Null() at once even while the first initialization is still pending.
    /// </summary>
    private bool initialized_;

    static public string GetProfilePictureUrl(string fbId) {
        // 旧フレンド招待時代の古いデータが混ざっている時の対応
        // デバッグ環境だとアカウントが被る事があるので、ここでチェックはしない
        if (fbId.IndexOf('-') >= 0) {
            // Ids containing '-' are replaced by a number from 1240 to 3239 derived from the
            // string hash; for example, an Abs(hash) % 2000 of 15 gives "1255".
            fbId = (1240 + Mathf.Abs(fbId.GetHashCode()) % 2000).ToString();
        }
        // The id, original or replaced, is inserted as is into the Graph picture path with
        // type=square.
        return string.Format("http://graph.facebook.com/{0}/picture?type=square", fbId);
    }

    // ログイン情報を取得する
    public AccessToken GetCurrentToken() {
        // May be null, which is why LoginFb checks it after the login callback.
        return AccessToken.CurrentAccessToken;
    }

    // FBを初期化する
    public Promise<object> InitFb() {
        if (initialized_) {
            return Promise.Null();
        }
        initialized_ = true;

        return new Promise<object>((resolve, reject) => {
            // When FB is already initialized the app is activated and the promise resolves at
            // once.
            if (FB.IsInitialized) {
                // ActivateApp is called only on this branch; after a fresh FB.Init nothing here
                // activates the app.
                FB.ActivateApp();
                resolve(null);
            } else {
                // The promise resolves only when the SDK reports that Init finished.
                FB.Init(() => resolve(null));
            }
        });
    }

    // FBログインする
    public Promise<AccessToken> LoginFb() {
        return new Promise<AccessToken>((resolve, reject) => {
            FB.LogInWithReadPermissions(
                new string[] {PERMISSION_PUBLIC_PROFILE, PERMISSION_USER_FRIENDS},
                (ILoginResult result) => {
                    // An SDK error rejects, while a closed or declined dialog is handled below as
                    // a normal null result, so callers must check the resolved token for null.
                    if (result.Error != null) {
                        reject(new SocialGamingError("FB_AUTH_ERROR"));
                        return;
                    }
                    // Both checks are made because the callback can arrive without an error yet
                    // with no session.
                    if (!FB.IsLoggedIn || AccessToken.CurrentAccessToken == null) {
                        // ログインしなかった or しなかったことにされた
                        resolve(null);
                        return;
                    }
                    resolve(AccessToken.CurrentAccessToken);
                });
        });
    }

    // 自分の情報をFBから取得する
    public Promise<FbUser?> FetchMe() {
        return new Promise<FbUser?>((resolve, reject) => {
            FB.API("/me", HttpMethod.GET, (IGraphResult x) => {
                // Only Error is checked here; FbUser.FromDictionary returns a nullable value, so
                // the promise can resolve with null.
                if (x.Error != null) {
                    reject(new SocialGamingError("FB_ERROR"));
                    return;
                }
                var result = x.ResultDictionary;
                resolve(FbUser.FromDictionary(result));
            });
        });
    }

    // アプリリクエストをクリアする
    public Promise<object> ClearAppRequests() {
        // Works in two steps: it fetches up to 50 pending request ids, then issues a DELETE for
        // each. The returned promise resolves once the deletes are issued, not when Facebook
        // confirms them, and requests beyond the first 50 remain.
        return _GetAppRequests()
            .Then(ids => {
                // _DeleteAppRequests passes a null callback, so the outcome of each delete is not
                // reported back.
                _DeleteAppRequests(ids);
            }).AsNull();
    }
    private Promise<List<string>> _GetAppRequests() {
        return new Promise<List<string>>((resolve, reject) => {
            FB.API("/me/apprequests?limit=50", HttpMethod.GET, (IGraphResult x) => {
                // Unlike FetchMe, a cancelled result is also rejected here.
                if (x.Cancelled || x.Error != null) {
                    reject(new SocialGamingError("FB_ERROR"));
                    return;
                }
                
                var data = x.ResultDictionary.GetValue<List<object>>("data", null);
                var ids = new List<string>();
                for (int i = 0; i < data.Count; ++i) {
                    // Entries that are not dictionaries or lack a string "id" are skipped, so the
                    // list may be shorter than the data array.
                    var item = data[i] as Dictionary<string, object>;
                    if (item == null) continue;
                    var id = item.GetValue("id", (string)null);
                    if (id == null) continue;
                    ids.Add(id);
                }
                resolve(ids);
            });
        });
    }
    private void _DeleteAppRequests(List<string> ids) {
        for (int i = 0; i < ids.Count; ++i) {
            // Each id is deleted with its own Graph call on the node path "/{id}".
            FB.API("/" + ids[i], HttpMethod.DELETE, null);
        }
    }

    // フレンド情報をFBから取得する
    public Promise<List<FbUser>> FetchFriends() {
        return new Promise<List<FbUser>>((resolve, reject) => {
            // Only one page of at most 250 friends is read.
            FB.API("/me/friends?limit=250", HttpMethod.GET, (IGraphResult x) => {
                if (x.Error != null) {
                    reject(new SocialGamingError("FB_ERROR"));
                    return;
                }
                var friends = x.ResultDictionary.GetValue<List<object>>("data", null);
                // ToFbUsers returns null when "data" is missing, so the promise can resolve with
                // null rather than an empty list.
                resolve(ToFbUsers(friends));
            });
        });
    }

    // アプリリクエスト
    public Promise<List<string>> AppRequest(string title, string message, List<string> targetIds = null) {
        return new Promise<List<string>>((resolve, reject) => {
            // data is sent as an empty string, and no filters, exclusions or recipient cap are
            // set.
            FB.AppRequest(
                message:     message,
                to:          targetIds,
                filters:     null,
                excludeIds:  null,
                maxRecipients: null,
                data:        string.Empty,
                title:       title,
                callback:    (IAppRequestResult x) => {
                    if (x.Error != null) {
                        reject(new SocialGamingError("FB_ERROR"));
                        return;
                    }
                    // A cancel or a result without recipients resolves null; otherwise a new list
                    // copied from x.To holds the ids the request went to.
                    if (x.Cancelled || x.To == null) {
                        resolve(null);
                        return;
                    }
                    resolve(new List<string>(x.To));
                });
        });
    }

    // ログアウトする
    public void Logout() {
        FB.LogOut();
    }

    /// <summary>
    /// Converts raw Graph friend entries; entries that are not dictionaries reach FromDictionary as
    /// null, and any entry it turns into null is dropped.
    /// </summary>
    private static List<FbUser> ToFbUsers(List<object> friends) {
        if (friends == null) {
            return null;
        }

        var result = new List<FbUser>();
        for (int i = 0; i < friends.Count; ++i) {
            var friend = friends[i] as Dictionary<string, object>;
            var user = FbUser.FromDictionary(friend);
            if (user == null) {
                continue;
            }
            result.Add(user.Value);
        }
        return result;
    }
}

} // namespace SocialGaming.Facebook
