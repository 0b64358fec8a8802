/*
 * Loads enabled achievement rows from the "AchievementData" list sheet and reward rows from the
 * "AchievementRewardData" dictionary sheet, then answers lookups by id, index, action name and
 * consecutive-login day count. RefreshData rebuilds the item caches first and the reward map
 * second, and the getters read only what the last refresh stored. The item list, id list and id
 * dictionary are filled in the same loop, so one index in Items and in the id list refers to the
 * same achievement. Returned lists are the live internal collections, which are cleared and
 * refilled on each refresh.
 */
using System;
using System.Collections.Generic;


public sealed class AchievementDataProvider : DataProviderBase
{
    readonly List<AchievementItemData> items_ = new List<AchievementItemData>();
    readonly List<string> ids_ = new List<string>();


    /// <summary>
    /// Only filled for ids starting with "consecutive_login_", keyed by the row's payload cast to
    /// int.
    /// </summary>
    readonly Dictionary<int, string> loginAchievements_ = new Dictionary<int, string>(); // key is conseuctive days, value is achievement id
    /// <summary>
    /// Items with a null or empty actionName are left out of this grouping.
    /// </summary>
    readonly Dictionary<string, List<AchievementItemData>> itemsByAction_ = new Dictionary<string, List<AchievementItemData>>();
    readonly Dictionary<string, AchievementItemData> itemsDict_ = new Dictionary<string, AchievementItemData>();
    readonly Dictionary<string, AchievementRewardData> rewardsDict_ = new Dictionary<string, AchievementRewardData>();


    public List<AchievementItemData> Items
    {
        get { return items_; }
    }


    public override void RefreshData(bool isPremiumVersion)
    {
        RefreshItemSheet();
        RefreshRewardSheet();
    }


    // Load Items
    // -------------------------------------------------------------------------
    void RefreshItemSheet()
    {
        // The caches are cleared before the possible early return, so a missing sheet leaves the
        // provider empty rather than holding rows from a previous refresh.
        items_.Clear();
        ids_.Clear();
        loginAchievements_.Clear();
        itemsByAction_.Clear();
        itemsDict_.Clear();

        var sheet = Datasheet.GetList("AchievementData");
        if (sheet == null)
            return;

        for (int i = 0; i < sheet.Count; i++)
        {
            var itemData = AchievementItemData.FromDictionary(sheet[i] as Dictionary<string, object>);

            if (!itemData.enabled)
                continue;

            if (!IsSupportedAchievement(itemData))
                continue;

            string key = itemData.id;
            string actionName = itemData.actionName;

            // Add throws ArgumentException if two login achievements share a day count, for
            // example two rows that both have payload 7.
            if (key.StartsWith("consecutive_login_"))
                loginAchievements_.Add((int)itemData.payload, key);

            if (actionName != null && actionName.Length > 0)
            {
                List<AchievementItemData> arr = null;
                itemsByAction_.TryGetValue(actionName, out arr);

                if (arr == null)
                {
                    arr = new List<AchievementItemData>();
                    itemsByAction_.Add(actionName, arr);
                }

                arr.Add(itemData);
            }

            ids_.Add(key);
            items_.Add(itemData);
            // Add throws ArgumentException on a repeated id.
            itemsDict_.Add(key, itemData);
        }
    }


    // Load Rewards
    // -------------------------------------------------------------------------
    void RefreshRewardSheet()
    {
        rewardsDict_.Clear();

        var sheet = Datasheet.GetDictionary("AchievementRewardData");
        if (sheet == null)
            return;

        foreach (var kvp in sheet)
        {
            // A value that is not a Dictionary<string, object> reaches FromDictionary as null.
            rewardsDict_.Add(kvp.Key, AchievementRewardData.FromDictionary(kvp.Value as Dictionary<string, object>));
        }
    }


    /// <summary>
    /// Items not flagged social-only are always supported; social-only ones pass only when
    /// GameConfig.Default.features.useSocialGaming is true.
    /// </summary>
    static bool IsSupportedAchievement(AchievementItemData itemData)
    {
        if (!itemData.isSocialOnly)
            return true; // default is supported

        bool isSocialGamingSupported = GameConfig.Default.features.useSocialGaming;
        if (!isSocialGamingSupported)
            return false;

        return true;
    }


    // What I need
    // -------------------------------------------------------------------------
    public int GetAllAchievementsCount()
    {
        return this.Items.Count;
    }


    public List<string> GetAllAchievementIds()
    {
        return ids_;
    }


    /// <summary>
    /// Returns null, not an empty list, when no loaded item uses the given action name.
    /// </summary>
    public List<AchievementItemData> GetItemsByAction(string actionName)
    {
        List<AchievementItemData> items = null;
        itemsByAction_.TryGetValue(actionName, out items);
        return items;
    }


    /// <summary>
    /// Matches the day count exactly: with rows for 3 and 7 days, passing 5 returns null.
    /// </summary>
    public string GetLoginAchievementIdx(int conseuctiveDays)
    {
        string value = null;
        loginAchievements_.TryGetValue(conseuctiveDays, out value);
        return value;
    }


    /// <summary>
    /// Throws ArgumentOutOfRangeException for an index outside 0 to Items.Count - 1.
    /// </summary>
    public AchievementItemData GetItemWithIndex(int index)
    {
        return this.Items[index];
    }


    /// <summary>
    /// The indexer throws KeyNotFoundException for an unknown or filtered-out id, unlike the
    /// null-returning lookups above.
    /// </summary>
    public AchievementItemData GetItem(string idx)
    {
        return itemsDict_[idx];
    }


    /// <summary>
    /// Throws KeyNotFoundException when the reward id was not in the last loaded sheet.
    /// </summary>
    public AchievementRewardData GetReward(string rewardId)
    {
        return rewardsDict_[rewardId];
    }
}
