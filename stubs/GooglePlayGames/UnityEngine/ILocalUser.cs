// Stand-in for the Unity engine (UnityEngine.SocialPlatforms.ILocalUser): the signed-in player of a social platform.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        /// <summary>
        /// Signs the player in; callback gets whether it succeeded.
        /// </summary>
        void Authenticate(Action<bool> callback);
    }
}
