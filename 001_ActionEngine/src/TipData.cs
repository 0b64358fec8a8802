/*
 * A tip's display text paired with its icon sprite.
 */
using SocialGaming;
using UnityEngine;

public struct TipData
{
    public string text;
    public Sprite icon;
}
