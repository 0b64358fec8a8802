/*
 * Share data: a level title and two profiles, me and other, each with name, profile URL, rank and
 * score.
 */
using UnityEngine;

public struct FriendBeatenProfile
{
    public string name;
    public string profileUrl;

    public int rank;
    public int score;
}

public struct FriendBeatenShareParam
{
    public string levelTitle;
    public FriendBeatenProfile me;
    public FriendBeatenProfile other;
}
