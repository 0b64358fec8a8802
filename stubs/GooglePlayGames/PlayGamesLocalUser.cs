// Stand-in for Google Play Games (GooglePlayGames.PlayGamesLocalUser): plain, one local player whose sign-in always succeeds.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public sealed class PlayGamesLocalUser : ILocalUser
    {
        internal PlayGamesLocalUser()
        {
        }

        public bool authenticated { get; private set; }

        /// <summary>
        /// Signs in at once and calls back with true before returning.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            PlayGamesPlatform.Log("signed in as the local player");
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}
