/*
 * Checks that the loaded datasheet holds every sheet the providers read, that each concrete
 * provider can be fetched, and that a few rows have the expected contents. It then checks which
 * map files WorldDataManager picks for regular, boss and hidden levels. Last, it enters level 1
 * and checks the loaded maps, and that each map's path data agrees with its blocks and cookies.
 */
using System.Collections.Generic;
using System.Linq;
using Puppy.WorldData;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // Data formats: datasheet providers, world data map selection, map packages and path files.
    public class DataFormatTests
    {
        [Fact]
        public void The_datasheet_feeds_every_provider()
        {
            GameBoot.Start();
            var data = GameBoot.Resolve<DataManager>();
            Assert.Superset(new HashSet<string>(data.Datasheet.Keys), new HashSet<string>
            {
                "PlayRule", "PlayRule.premium", "LevelLimitTable", "Mascots", "ItemData", "GameProductData", "IapProductData",
                "RecordData", "FreeGiftTime", "FreeGiftRewardTable", "FreeGiftRewardTable.premium", "AchievementData", "AchievementRewardData",
            });
            // GetProvider is generic, so reflection builds one closed call for each concrete
            // DataProviderBase subclass found in the assembly, and a new provider type is covered
            // without editing the test.
            var getProvider = typeof(DataManager).GetMethod("GetProvider");
            foreach (var type in typeof(DataProviderBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(DataProviderBase)) && !t.IsAbstract))
            {
                // Invoke with null passes no arguments, and a null result fails the test for that
                // provider type.
                Assert.NotNull(getProvider.MakeGenericMethod(type).Invoke(data, null));
            }
            Assert.NotNull(data.GetProvider<PlayRuleDataProvider>().PlayRule);
            var record = data.GetProvider<RecordDataProvider>().GetRecordData("fastestLevelClear");
            Assert.Equal("min", record.type);
            Assert.Equal("time", record.display);
            var achievements = data.GetProvider<AchievementDataProvider>();
            var rotation = achievements.GetItem("rotation_100");
            Assert.Equal("IncrementalRecordAAction", rotation.actionName);
            Assert.Equal("rotation", rotation.payload);
            Assert.Equal(100, rotation.maxSteps);
            Assert.True(achievements.GetReward(rotation.reward).jewel > 0);
            Assert.Contains(MascotDataProvider.DEFAULT_MASCOT, data.GetProvider<MascotDataProvider>().GetMascotIds());
        }

        [Fact]
        public void A_level_picks_its_maps_and_its_map_package_and_path_file_load_into_the_game()
        {
            GameBoot.Start();
            var world = GameBoot.Resolve<WorldDataManager>();
            var maps = new List<string>();
            // The same list is reused across calls, so these assertions expect each call to
            // replace the list's contents rather than add to them.
            world.SelectMapFiles(LevelId.WorldLevel(6), maps);
            Assert.Equal(new[] { "w1_a", "w1_b", "w1_c" }, maps);
            world.SelectMapFiles(LevelId.WorldLevel(10), maps);
            // Level 10 lists its boss map first, ahead of the world's regular maps.
            Assert.Equal(new[] { "w2_boss", "w2_a", "w2_b" }, maps);
            // Index 1 is the second extra level of the h1 category, and its only map is h1_b.
            world.SelectMapFiles(world.GetExtraLevelDatas("h1")[1].GetLevelId(), maps);
            Assert.Equal(new[] { "h1_b" }, maps);
            // An id past the defined world levels gives null rather than throwing.
            Assert.Null(world.GetLevelData(LevelId.WorldLevel(99)));

            // Level 1: the intro (a special map, no path file), then the tutorial's two maps.
            Assert.True(EventSystem.Click("touchScreen"));
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene" && !SceneLoader.IsLoading, 900));
            var loaded = GameScene.instance.MapSystem.Maps;
            Assert.Equal(new[] { "Intro", "tutorial_a1", "tutorial_b1" }, loaded.Select(x => x.name));
            Assert.Null(loaded[0].PathData);
            var map = loaded[1];
            Assert.NotEmpty(map.allBlocks);
            Assert.NotEmpty(map.allPlatforms);
            Assert.NotNull(map.Checkpoint);
            var best = map.PathData.BestPathInfo;
            // The best path must count every big cookie placed on the map, and it holds one action
            // per step plus one per rotation; for example, 12 steps and 3 rotations give 15
            // actions.
            Assert.Equal(map.CookieFlatObjectManager.CookieObjects.Length, best.bigCookieCount);
            Assert.True(best.bestStep > 0);
            Assert.Equal(best.bestStep + best.bestRotation, map.PathData.BestPathActions.Count);
            Assert.Equal(best.smallCookieCount, map.PathData.CookiePositions.Count);
        }
    }
}
