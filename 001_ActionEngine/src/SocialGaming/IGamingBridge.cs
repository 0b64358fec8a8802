/*
 * Defines the contract for a social gaming backend covering authorization, level progress and
 * scores, friend scores, and an inbox of posts used to send and request hearts and keys, along
 * with the small data structs and string constants it uses. Most operations return promises, so
 * callers chain work on completion; three events let listeners react to authorization, inbox and
 * heart-sending changes.
 */
using System;
using System.Collections.Generic;
using UnityPromise;

namespace SocialGaming
{
    public interface IGamingBridge
    {
        event Action OnAuthStatusChanged;
        event Action OnInboxUpdated;
        event Action<List<string>> OnHeartSent;

        Promise<object> Initialize();
        Promise<object> Authorize(Dictionary<string, int> levelIdAndScores);
        Promise<object> Deauthorize();
        string GetName(string gameId);
        string GetUserGameId();
        string GetProfilePictureUrl(string gameId);
        bool IsAuthorized();
        Promise<object> CheckHealth();
        Promise<object> UpdateProgressAndScore(string levelId, int score);
        Promise<object> ResetProgressAndScores(Dictionary<string, int> levelIdAndScores);
        /// <summary>
        /// InboxStatus is a struct, so each result arrives as its own value copy.
        /// </summary>
        Promise<InboxStatus> GetInboxStatus();
        Promise<List<ScoreInfo>> GetFriendScores(string levelId);
        Promise<List<ProgressInfo>> GetProgresses();
        Promise<List<PostInfo>> GetPosts();
        Promise<object> ReadPost(int idx);
        Promise<object> DeletePost(int idx);
        /// <summary>
        /// Both parameters are optional, with receiverIds defaulting to null and readPostIdx to -1;
        /// SendKey follows the same pattern.
        /// </summary>
        Promise<bool> SendHeart(List<string> receiverIds = null, int readPostIdx = -1);
        Promise<bool> SendHeartRequest(List<string> receiverIds = null);
        Promise<bool> SendKey(string levelId, List<string> receiverIds = null, int readPostIdx = -1);
        Promise<bool> SendKeyRequest(string levelId, List<string> receiverIds = null);
        Promise<List<string>> GetRecentlySentIds(string postTitle);
    }


    public struct InboxStatus
    {
        public bool hasNewPost;
        public int unreadCount;
        public int lastPostIdx;
    }

    public struct ScoreInfo
    {
        public string gameId;
        public int score;
    }

    public static class SocialGamingConstants
    {
        public const string ID_PREFIX_FACEBOOK = "fb@";
        public const string ADMIN_ID = "@admin";

        public const string POST_TITLE_HEART = "heart";
        public const string POST_TITLE_KEY = "key";
    }

    public static class SocialGamingErrors
    {
        public const string FB_AUTH_ERROR = "FB_AUTH_ERROR";
        public const string FB_ERROR = "FB_ERROR";
    }

    /// <summary>
    /// FB_AUTH_ERROR here holds the same string as SocialGamingErrors.FB_AUTH_ERROR, so a code
    /// compared by value matches either constant.
    /// </summary>
    public static class SocialGamingServerErrors
    {
        public const string NOT_COMPATIBLE_VERSION = "NOT_COMPATIBLE_VERSION";
        public const string EXCEED_MAX_RECIPIENTS = "EXCEED_MAX_RECIPIENTS";
        public const string FB_AUTH_ERROR = "FB_AUTH_ERROR";
        public const string AUTH_ERROR = "AUTH_ERROR";
    }
}
