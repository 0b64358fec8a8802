/*
 * Turns score entries into leaderboard rows. Each row copies an entry's id and score, and its name
 * and picture come from the gaming bridge. The rows are then sorted and ranked: higher score
 * first, the bridge's own user first among equal scores, then by name. Equal scores share a rank.
 */
using System;
using System.Collections.Generic;
using SocialGaming;

public sealed class LeaderboardItem
{
    public int rank;
    public int score;
    public string name;
    public string gameId;
    public string imageUrl;
}

public sealed class LeaderboardItemFactory
{
    readonly IGamingBridge gamingBridge_;

    public LeaderboardItemFactory(IGamingBridge gamingBridge)
    {
        gamingBridge_ = gamingBridge;
    }

    /// <summary>
    /// Null scores give an empty list, and SortAndFillRanks returns early on it.
    /// </summary>
    public List<LeaderboardItem> MakeLeaderboardItems(List<ScoreInfo> scores)
    {
        var result = ToLeaderboardItems(scores);
        SortAndFillRanks(result);
        return result;
    }

    List<LeaderboardItem> ToLeaderboardItems(List<ScoreInfo> scores)
    {
        var items = new List<LeaderboardItem>();
        if (scores == null)
            return items;

        for (int i = 0; i < scores.Count; i++)
        {
            var src = scores[i];
            var dst = new LeaderboardItem();
            dst.gameId = src.gameId;
            dst.score = src.score;
            // Name and picture come from the gaming bridge for each id; the tie-break below
            // compares names with string.Compare, which orders a null name first.
            dst.name = gamingBridge_.GetName(src.gameId);
            dst.imageUrl = gamingBridge_.GetProfilePictureUrl(src.gameId);

            items.Add(dst);
        }

        return items;
    }

    void SortAndFillRanks(List<LeaderboardItem> items)
    {
        // 정렬
        items.Sort(CompareLeaderboardItem);

        // 순위 채움
        if (items.Count <= 0)
            return;

        var currScore = items[0].score;
        var currRank = 1;
        // The list is already sorted by descending score, so the rank grows by one only when the
        // score changes. Scores 90, 90, 70 get ranks 1, 1, 2, not 1, 1, 3.
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            if (item.score == currScore)
            {
                item.rank = currRank;
                continue;
            }

            currRank += 1;

            currScore = item.score;
            item.rank = currRank;
        }
    }

    int CompareLeaderboardItem(LeaderboardItem a, LeaderboardItem b)
    {
        // 스코어 높은게 먼저
        var scoreCompare = b.score.CompareTo(a.score);
        if (scoreCompare != 0)
            return scoreCompare;

        // The id is asked again on every comparison. When it is null, rows with equal scores go
        // straight to name order. Rows sharing a game id compare equal.
        var selfGameId = gamingBridge_.GetUserGameId();
        if (selfGameId != null)
        {
            // self rule
            if (a.gameId == b.gameId)
                return 0;

            if (a.gameId == selfGameId)
                return -1;

            if (b.gameId == selfGameId)
                return 1;
        }

        // 이름 정렬
        return string.Compare(a.name, b.name);
    }
}
