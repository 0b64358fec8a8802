/*
 * Loads the world layout from a JSON text resource and indexes it: gates by level, worlds by
 * number, world levels in load order, extra sets by category, plus one list of every level. The
 * resource depends on premium, and the whole load reruns on each premium update, so Initialize
 * must come before any getter. Lookups turn 1-based numbers into list indices and return null when
 * out of range.
 */
using System;
using System.Collections.Generic;
using Puppy.WorldData;
using TinyJSON;
using UnityEngine;
using UnityEngine.Scripting;

public sealed class WorldDataManager
{
    /// <summary>
    /// A repeated gate level in the data makes Dictionary.Add throw during loading.
    /// </summary>
    private readonly Dictionary<int, GateData> gatesDict_ = new Dictionary<int, GateData>();

    private RootData worldRootData_;
    private readonly List<WorldData> worlds_ = new List<WorldData>();
    /// <summary>
    /// Level N is found at index N-1, so lookups are correct only when world levels are listed 1,
    /// 2, 3 and onward without gaps across worlds.
    /// </summary>
    private readonly List<LevelData> worldLevels_ = new List<LevelData>();
    private readonly Dictionary<string, List<LevelData>> extraLevelSets_ = new Dictionary<string, List<LevelData>>();

    private readonly List<LevelData> allLevels_ = new List<LevelData>();

    private int lastPlayableLevel_;
    private int lastPlayableWorld_;

    private int allExtraLevelCount_;

    private PremiumChecker premiumChecker_;
    private int configuredLastPlayableLevel_;

    public List<LevelData> AllLevelDatas
    {
        get { return allLevels_; }
    }

    public int AllExtraLevelCount
    {
        get { return allExtraLevelCount_; }
    }

    /// <summary>
    /// [Preserve] keeps this method from being stripped, so the TinyJSON type registrations it
    /// holds stay in AOT builds.
    /// </summary>
    [Preserve]
    private void SupportTypesForAOT()
    {
        JSON.SupportTypeForAOT<RootData>();
        JSON.SupportTypeForAOT<GateData>();
        JSON.SupportTypeForAOT<WorldData>();
        JSON.SupportTypeForAOT<LevelData>();
        JSON.SupportTypeForAOT<MapGroupData>();
        JSON.SupportTypeForAOT<PlayMode>();
        JSON.SupportTypeForAOT<PhaseType>();
    }

    public void Initialize(PremiumChecker premiumChecker, int lastPlayableLevel)
    {
        premiumChecker_ = premiumChecker;
        configuredLastPlayableLevel_ = lastPlayableLevel;
        // Subscribing here means later premium changes rebuild every index from the other
        // resource.
        premiumChecker_.OnPremiumUpdate += UpdateData;

        UpdateData();
    }

    private void UpdateData()
    {
        bool useGate = !premiumChecker_.IsPremiumVersion;
        string worldDataPath = useGate ? "WorldData" : "WorldData_NoGate";

        string worldDataJson = Resources.Load<TextAsset>(worldDataPath).text;
        worldRootData_ = JSON.Load(worldDataJson).Make<RootData>();

        // Every collection is cleared first, or a reload would stack new entries on top of the
        // previous load.
        gatesDict_.Clear();
        worlds_.Clear();
        worldLevels_.Clear();
        extraLevelSets_.Clear();
        allLevels_.Clear();

        var gates = worldRootData_.gates;
        for (int i = 0; i < gates.Count; i++)
        {
            var data = gates[i];
            gatesDict_.Add(data.level, data);
        }

        int lastWorldLevel = 0;
        var dataWorlds = worldRootData_.worlds;
        for (int i = 0; i < dataWorlds.Count; i++)
        {
            var data = dataWorlds[i];
            int world = i + 1;
            // Worlds must be numbered 1, 2, 3 in list order; any other number stops loading with
            // an exception.
            if (data.world != world)
            {
                throw new Exception("WorldDataProvider: expected world " + world + ", but " + data.world);
            }

            worlds_.Add(data);

            var levels = data.levels;
            for (int j = 0; j < levels.Count; j++)
            {
                var levelData = levels[j];
                int level = levelData.level;

                worldLevels_.Add(levelData);
                allLevels_.Add(levelData);

                lastWorldLevel = Mathf.Max(lastWorldLevel, level);
            }
        }

        allExtraLevelCount_ = 0;
        var extraSets = worldRootData_.extraLevelSets;
        for (int i = 0; i < extraSets.Count; i++)
        {
            var data = extraSets[i];
            string category = data.category;
            var levels = data.levels;

            // A repeated category makes Add throw.
            extraLevelSets_.Add(category, levels);

            allLevels_.AddRange(levels);

            allExtraLevelCount_ += levels.Count;
        }

        // e.g. world levels up to 300 with a configured limit of 250 give 250; a limit of 400
        // gives 300.
        lastPlayableLevel_ = Mathf.Min(lastWorldLevel, configuredLastPlayableLevel_);
        // Reads the world straight from the lookup, so that level must exist in the world list.
        lastPlayableWorld_ = GetLevelData(LevelId.WorldLevel(lastPlayableLevel_)).world;
    }

    public int GetLastPlayableWorld()
    {
        return lastPlayableWorld_;
    }

    public int GetLastPlayableLevel()
    {
        return lastPlayableLevel_;
    }

    public int GetAllLevelCount()
    {
        // World levels count by the last playable level number and extra levels in full, e.g. 250
        // + 40 = 290.
        return lastPlayableLevel_ + allExtraLevelCount_;
    }

    public bool IsPlayableWorld(int world)
    {
        return world > 0 && world <= GetLastPlayableWorld();
    }

    public List<GateData> GetAllGateDatas()
    {
        return worldRootData_.gates;
    }

    public GateData GetGateData(LevelId levelId)
    {
        if (!levelId.IsWorldLevel)
        {
            return null;
        }

        return gatesDict_.GetValue(levelId.level, null);
    }

    public WorldData GetWorldData(int world)
    {
        int index = world - 1;

        if (worlds_.IsValidIndex(index))
        {
            return worlds_[index];
        }

        return null;
    }

    public LevelData GetLevelData(LevelId levelId)
    {
        // Only a null category routes to world levels; any other value is looked up as an extra
        // set name.
        if (levelId.category == null)
        {
            return GetWorldLevelData(levelId.level);
        }

        return GetLevelData(levelId.category, levelId.level);
    }

    private LevelData GetWorldLevelData(int level)
    {
        int index = level - 1;

        if (worldLevels_.IsValidIndex(index))
        {
            return worldLevels_[index];
        }

        return null;
    }

    private LevelData GetLevelData(string category, int level)
    {
        var extraLevels = GetExtraLevelDatas(category);

        if (extraLevels == null)
        {
            return null;
        }

        // Extra levels are numbered from 1 within their set, e.g. level 3 reads index 2.
        int index = level - 1;

        if (extraLevels.IsValidIndex(index))
        {
            return extraLevels[index];
        }

        return null;
    }

    public List<LevelData> GetExtraLevelDatas(string category)
    {
        return extraLevelSets_.GetValue(category, null);
    }

    public int GetExtraLevelCount(string category)
    {
        var extraLevels = GetExtraLevelDatas(category);

        if (extraLevels == null)
        {
            return 0;
        }

        return extraLevels.Count;
    }

    /// <summary>
    /// Fills output with the first name of start, of each middle group and of end, prefixed with
    /// the category and an underscore for hidden levels; start needs at least one entry, and end is
    /// added only when non-empty.
    /// </summary>
    public void SelectMapFiles(LevelId levelId, List<string> output)
    {
        var levelData = GetLevelData(levelId);

        // hidden level 로딩
        string prefix = string.Empty;

        if (!string.IsNullOrEmpty(levelId.category))
        {
            prefix = levelId.category + "_";
        }

        var mapGroup = levelData.mapGroup;
        output.Clear();

        // START
        output.Add(prefix + mapGroup.start[0]);

        // MIDDLE
        for (int i = 0; i < mapGroup.middle.Count; i++)
        {
            var seqList = mapGroup.middle[i];
            // e.g. category "sea" with middle [[m1,m2],[m3]] adds sea_m1 and sea_m3; each middle
            // group needs at least one entry.
            output.Add(prefix + seqList[0]);
        }

        // END
        if (mapGroup.end.Count > 0)
        {
            output.Add(prefix + mapGroup.end[0]);
        }
    }
}
