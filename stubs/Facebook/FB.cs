// Stand-in for the Facebook SDK (Facebook.Unity.FB): plain, init and login succeed as one local user with no friends; Graph calls answer from that user; dialogs print what they would send.
using System;
using System.Collections.Generic;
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
        /// The local user's Facebook id and name.
        /// </summary>
        public const string LocalUserId = "100000000000001";
        public const string LocalUserName = "Local Player";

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

        public static void Init(InitDelegate onInitComplete = null)
        {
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
        /// Logs the local user in with the permissions asked for.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = new AccessToken("local-" + Guid.NewGuid().ToString("N"), LocalUserId);
            Debug.Log("[Facebook] logged in as " + LocalUserName + " (" + string.Join(", ", permissions ?? new string[0]) + ")");
            if (callback != null)
            {
                callback(new FacebookResult { ResultDictionary = new Dictionary<string, object>() });
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("[Facebook] logged out");
        }

        /// <summary>
        /// Answers from the local user while logged in: "/me" gives its id and name,
        /// "/me/friends" and "/me/apprequests" an empty "data" list. Other paths, and any call
        /// while logged out, answer with an error.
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
                result.ResultDictionary = new Dictionary<string, object> { { "id", LocalUserId }, { "name", LocalUserName } };
            }
            else if (method == HttpMethod.GET && (path == "me/friends" || path == "me/apprequests"))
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
        /// Prints the request. With recipients given, it is sent to them; without, the local user
        /// has no friends to pick, so the dialog ends cancelled.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            var result = new FacebookResult();
            var recipients = to != null ? to.ToList() : new List<string>();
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
