// Stand-in for the Facebook SDK (Facebook.Unity.AccessToken): plain, the token of the logged-in user.
namespace Facebook.Unity
{
    public sealed class AccessToken
    {
        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        /// <summary>
        /// The token of the current login, or null when logged out.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }
}
