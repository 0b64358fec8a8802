// Stand-in for the Unity engine (UnityEngine.Social): plain, forwards to the active social platform (Play Games, the only one here).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active_;

        /// <summary>
        /// The platform that Social calls go to (PlayGamesPlatform.Activate sets itself). Until one
        /// is set it is Play Games' platform too: as Unity's default local platform would, it has one
        /// local player and keeps achievements in memory.
        /// </summary>
        public static ISocialPlatform Active
        {
            get
            {
                if (active_ == null)
                {
                    active_ = GooglePlayGames.PlayGamesPlatform.Instance;
                }
                return active_;
            }
            set { active_ = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        /// <summary>
        /// progress is a percentage (100 completes the achievement); callback may be null.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}
