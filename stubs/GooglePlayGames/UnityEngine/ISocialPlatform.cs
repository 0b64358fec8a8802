// Stand-in for the Unity engine (UnityEngine.SocialPlatforms.ISocialPlatform): what a social platform offers the Social calls.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ShowAchievementsUI();
    }
}
