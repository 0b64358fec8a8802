namespace SocialGaming.Facebook {

public static class FacebookGamingBridgeUtility {
    /// <summary>
    /// The game's user id of a Facebook user: "fb@" + the Facebook id.
    /// </summary>
    public static string ToGameId(string fbId) {
        return SocialGamingConstants.ID_PREFIX_FACEBOOK + fbId;
    }
}

} // namespace SocialGaming.Facebook
