using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app-wide owner of players' profile pictures, registered as a service at start-up: it loads
/// the picture at a URL and keeps it for the next ask of the same URL.
/// </summary>
public sealed class ProfileSpriteManager : MonoBehaviour
{
    private readonly Dictionary<string, Sprite> sprites_ = new Dictionary<string, Sprite>();

    /// <summary>
    /// Calls onLoaded with the picture at url once it is loaded; with useCache, a picture already
    /// loaded for that url is given at once. A picture that can't be had is never given.
    /// </summary>
    public void Load(string url, bool useCache, Action<Sprite> onLoaded)
    {
        Sprite sprite;
        if (useCache && sprites_.TryGetValue(url, out sprite))
        {
            onLoaded(sprite);
            return;
        }

        Backpack.Locator.Resolve<WWWClient>().Send(new WWW(url), www =>
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                return;
            }
            var texture = www.texture;
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprites_[url] = sprite;
            onLoaded(sprite);
        });
    }
}
