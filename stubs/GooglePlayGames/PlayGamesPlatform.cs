// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): plain, sign-in succeeds as one local player with no friends; saved games are files; achievements are kept in memory.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public sealed class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance_;

        readonly PlayGamesLocalUser localUser_;
        readonly ISavedGameClient savedGameClient_;
        readonly Dictionary<string, double> achievements_ = new Dictionary<string, double>();

        PlayGamesPlatform()
        {
            localUser_ = new PlayGamesLocalUser();
            savedGameClient_ = new FolderSavedGameClient(() => localUser_.authenticated);
        }

        /// <summary>
        /// When true, the platform prints what it does.
        /// </summary>
        public static bool DebugLogEnabled { get; set; }

        /// <summary>
        /// The platform; made on first use if InitializeInstance wasn't called.
        /// </summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new PlayGamesPlatform();
                }
                return instance_;
            }
        }

        /// <summary>
        /// Makes the platform (saved games, the one feature asked for, are always on); ignored once
        /// the platform exists.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance_ != null)
            {
                Log("already initialized; this configuration is ignored");
                return;
            }
            instance_ = new PlayGamesPlatform();
        }

        /// <summary>
        /// Makes Play Games the platform behind UnityEngine.Social.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Log("activated");
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return localUser_; }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGameClient_; }
        }

        /// <summary>
        /// Kept in memory while signed in; the highest percentage reported for an id stays, 100
        /// or more meaning unlocked. The callback, if any, gets whether it was kept.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = localUser_.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok)
            {
                double old;
                if (!achievements_.TryGetValue(achievementID, out old) || progress > old)
                {
                    achievements_[achievementID] = progress;
                }
                Log("achievement " + achievementID + " at " + achievements_[achievementID] + "%");
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        /// <summary>
        /// Nothing to draw: prints the reported achievements.
        /// </summary>
        public void ShowAchievementsUI()
        {
            Debug.Log("[PlayGames] achievements UI (" + achievements_.Count + " reported)");
            foreach (var pair in achievements_)
            {
                Debug.Log("[PlayGames]   " + pair.Key + ": " + pair.Value + "%");
            }
        }

        internal static void Log(string message)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("[PlayGames] " + message);
            }
        }
    }
}
