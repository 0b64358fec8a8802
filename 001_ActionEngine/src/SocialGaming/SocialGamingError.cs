/*
 * Exception for social gaming failures, carrying a reason code such as "FB_ERROR".
 */
using System;

namespace SocialGaming {

public sealed class SocialGamingError : Exception {
    public string Reason {
        get;
        private set;
    }

    internal SocialGamingError(string reason) {
        Reason = reason;
    }
}

} // namespace SocialGaming
