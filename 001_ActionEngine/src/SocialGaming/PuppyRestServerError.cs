using System;

namespace SocialGaming {

/// <summary>
/// An error the game server answered with. Reason is its code, such as "NOT_COMPATIBLE_VERSION",
/// which also picks the message shown ("error." + Reason).
/// </summary>
public sealed class PuppyRestServerError : Exception {
    public string Reason {
        get;
        private set;
    }

    public PuppyRestServerError(string reason)
        : base("server error: " + reason) {
        Reason = reason;
    }
}

} // namespace SocialGaming
