using System.Collections.Generic;

namespace SocialGaming.Facebook {

// Facebookのユーザー (/me, /me/friends の項目)
public struct FbUser {
    public string id;
    public string name;

    /// <summary>
    /// Null for a missing dictionary or one without an "id".
    /// </summary>
    public static FbUser? FromDictionary(Dictionary<string, object> dic) {
        if (dic == null) {
            return null;
        }

        object id;
        if (!dic.TryGetValue("id", out id) || id == null) {
            return null;
        }

        object name;
        dic.TryGetValue("name", out name);
        return new FbUser {
            id   = id.ToString(),
            name = name != null ? name.ToString() : null,
        };
    }
}

} // namespace SocialGaming.Facebook
