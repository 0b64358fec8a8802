// Stand-in for the Unity engine (UnityEngine.Social): plain, forwards to the active social platform (Play Games once activated).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active_;

        /// <summary>
        /// The platform that Social calls go to. Until one is set (PlayGamesPlatform.Activate sets
        /// itself), it is the default local platform, as in Unity.
        /// </summary>
        public static ISocialPlatform Active
        {
            get
            {
                if (active_ == null)
                {
                    active_ = new Local();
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
