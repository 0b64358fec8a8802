// Stand-in for the Unity engine (UnityEngine.SocialPlatforms.Local): plain, Unity's default social platform when none is activated; one local player, achievements kept in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    public sealed class Local : ISocialPlatform
    {
        readonly LocalUser user_ = new LocalUser();
        readonly Dictionary<string, double> progress_ = new Dictionary<string, double>();

        public ILocalUser localUser
        {
            get { return user_; }
        }

        /// <summary>
        /// Kept only while signed in; the highest progress reported for an id stays.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user_.authenticated;
            if (ok)
            {
                double old;
                if (!progress_.TryGetValue(achievementID, out old) || progress > old)
                {
                    progress_[achievementID] = progress;
                }
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("[Social] achievements: " + progress_.Count + " reported");
        }

        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }
}
