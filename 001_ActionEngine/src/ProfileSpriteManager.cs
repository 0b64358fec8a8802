using UnityEngine;

/// <summary>
/// The app-wide owner of players' profile pictures, registered as a service at start-up. The
/// profile image components load their pictures themselves; nothing is asked of this object yet.
/// </summary>
public sealed class ProfileSpriteManager : MonoBehaviour
{
}
