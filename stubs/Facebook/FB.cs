// Stand-in for the Facebook SDK (Facebook.Unity.FB): plain, init and login succeed as the user that the host names, with the friends it names (by default one local user with no friends); the token is kept under persistentDataPath as the SDK keeps it on a device; Graph calls answer from that user; dialogs print what they would send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Nothing goes over the network. Callbacks run before the call returns.
    /// </summary>
    public static class FB
    {
        /// <summary>
        /// The default user's Facebook id and name (one local user).
        /// </summary>
        public const string LocalUserId = "100000000000001";
        public const string LocalUserName = "Local Player";

        static string userId_ = LocalUserId;
        static string userName_ = LocalUserName;
        static Dictionary<string, string> friends_ = new Dictionary<string, string>();

        /// <summary>
        /// Host side: the user that login signs in and their friends (Facebook id to name).
        /// </summary>
        public static void SetUser(string id, string name, Dictionary<string, string> friends)
        {
            userId_ = id;
            userName_ = name;
            friends_ = friends;
        }

        /// <summary>
        /// Where the token of the login is kept: the token string, which starts with the user's id
        /// and a colon ("ID:..."), so the game server stand-in knows whose it is.
        /// </summary>
        static string TokenFile
        {
            get { return Path.Combine(Application.persistentDataPath, "facebook_token"); }
        }

        /// <summary>
        /// True while the SDK's object made by Init lives: a restarted app (PlayerLoop.Reset destroys
        /// every object) starts uninitialized.
        /// </summary>
        public static bool IsInitialized
        {
            get { return sdkObject_ != null; }
        }

        static GameObject sdkObject_;

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Reads back the token that the last login kept, so a restarted app is still logged in.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            var token = File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;
            AccessToken.CurrentAccessToken = token == null ? null : new AccessToken(token, token.Split(':')[0]);
            sdkObject_ = new GameObject("UnityFacebookSDKPlugin");
            UnityEngine.Object.DontDestroyOnLoad(sdkObject_);
            Debug.Log("[Facebook] initialized");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Would log an app activation event; prints it.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("[Facebook] app activated");
        }

        /// <summary>
        /// Logs the user in with the permissions asked for and keeps the token.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = new AccessToken(userId_ + ":" + Guid.NewGuid().ToString("N"), userId_);
            File.WriteAllText(TokenFile, AccessToken.CurrentAccessToken.TokenString);
            Debug.Log("[Facebook] logged in as " + userName_ + " (" + string.Join(", ", permissions ?? new string[0]) + ")");
            if (callback != null)
            {
                callback(new FacebookResult { ResultDictionary = new Dictionary<string, object>() });
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            File.Delete(TokenFile);
            Debug.Log("[Facebook] logged out");
        }

        /// <summary>
        /// Answers from the user while logged in: "/me" gives its id and name, "/me/friends" the
        /// friends' ids and names, "/me/apprequests" an empty "data" list (requests to the user
        /// would be Facebook's to keep). Other paths, and any call while logged out, answer with
        /// an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            var result = new FacebookResult();
            string path = (query ?? string.Empty).Split('?')[0].Trim('/');
            if (!IsLoggedIn)
            {
                result.Error = "An active access token must be used to query information about the current user.";
            }
            else if (method == HttpMethod.GET && path == "me")
            {
                result.ResultDictionary = new Dictionary<string, object> { { "id", userId_ }, { "name", userName_ } };
            }
            else if (method == HttpMethod.GET && path == "me/friends")
            {
                var friends = friends_.Select(x => (object)new Dictionary<string, object> { { "id", x.Key }, { "name", x.Value } });
                result.ResultDictionary = new Dictionary<string, object> { { "data", friends.ToList() } };
            }
            else if (method == HttpMethod.GET && path == "me/apprequests")
            {
                result.ResultDictionary = new Dictionary<string, object> { { "data", new List<object>() } };
            }
            else
            {
                result.Error = "Unsupported " + method + " request: " + query;
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// Prints the request. With recipients given, it is sent to them; without, the friend picker
        /// picks every friend; with no friends to pick, the dialog ends cancelled.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            var result = new FacebookResult();
            var recipients = to != null ? to.ToList() : friends_.Keys.ToList();
            if (!IsLoggedIn)
            {
                result.Error = "Not logged in";
            }
            else if (recipients.Count == 0)
            {
                result.Cancelled = true;
                Debug.Log("[Facebook] app request \"" + title + "\": " + message + " (no friends to send to)");
            }
            else
            {
                result.RequestID = Guid.NewGuid().ToString("N");
                result.To = recipients;
                result.ResultDictionary = new Dictionary<string, object>
                {
                    { "request", result.RequestID },
                    { "to", recipients.Cast<object>().ToList() },
                };
                Debug.Log("[Facebook] app request \"" + title + "\": " + message + " to " + string.Join(", ", recipients));
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static class Mobile
        {
            /// <summary>
            /// Prints the invite it would show.
            /// </summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null)
            {
                Debug.Log("[Facebook] app invite: " + appLinkUrl + (previewImageUrl != null ? " (image " + previewImageUrl + ")" : string.Empty));
            }
        }
    }
}
