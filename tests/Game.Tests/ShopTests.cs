/*
 * Drives the shop popup, reward videos, full-screen ads and the mascot prize machine through the
 * running game. UI is tapped by transform path, and frames are stepped until a condition holds.
 * Child resolves a path under a popup and fails naming the missing path. Tap hands the last path
 * segment to WorldMapTests.Tap on that child's parent. Money purchases only pay after
 * FakeStore.ApproveNextPurchaseForTest, so each test approves just before the tap that should
 * charge. StartLevel is internal and is reused by other test classes.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Shop popup (its item page, the shop in a paused level), ads, mascots.
    public class ShopTests
    {
        static GameObject Child(Component root, string path)
        {
            var t = root.transform.Find(path);
            // The message carries the path, so a failed lookup says which child was missing.
            Assert.True(t != null, "no " + path);
            return t.gameObject;
        }

        static void Tap(Component root, string path)
        {
            // Splits the path into parent and last segment. For "tabs/jewelTab", the tabs
            // transform is the parent and WorldMapTests.Tap gets "jewelTab".
            WorldMapTests.Tap(Child(root, path).transform.parent, path.Split('/').Last());
        }

        // The prize result comes after the machine's spin.
        static void CloseGacha()
        {
            var gacha = WorldMapTests.WaitPopup<GachaPopup>();
            // The wait is on activeInHierarchy, not activeSelf, so an inactive parent layer also
            // keeps the button counted as hidden. It waits up to 900 frames.
            Assert.True(Frames.RunUntil(() => Child(gacha, "resultLayer/okButton").activeInHierarchy, 900));
            Tap(gacha, "resultLayer/okButton");
        }

        static ShopPopup OpenShop(ShopPopup.Category category)
        {
            // GoShop either opens the popup or, as the first test shows, only switches the tab of
            // an already open shop.
            ShopPopupHelper.GoShop(category);
            return WorldMapTests.WaitPopup<ShopPopup>();
        }

        [Fact]
        public void Shop_opens_on_the_asked_tab_and_its_items_buy_with_jewels_and_money()
        {
            GameBoot.Start();
            var shop = OpenShop(ShopPopup.Category.HEART);
            var pages = new[] { "jewelPage", "heartPage", "itemPage", "mascotPage" };
            // The flags follow the order of the pages array: HEART was asked, so only heartPage is
            // active.
            Assert.Equal(new[] { false, true, false, false }, pages.Select(p => Child(shop, p).activeSelf));
            // An open shop only switches its tab.
            ShopPopupHelper.GoShop(ShopPopup.Category.MASCOT);
            // The second GoShop stacked no new popup; the count is still one.
            Assert.Equal(1, PopupSystem.Default.PopupCount);
            Assert.True(Child(shop, "mascotPage").activeSelf);
            Tap(shop, "tabs/jewelTab");
            Assert.Equal(new[] { true, false, false, false }, pages.Select(p => Child(shop, p).activeSelf));

            // The jewel packs of the IAP sheet, tagged; paid only when the store approves.
            Assert.True(Child(shop, "jewelPage/jewel_2/mostPopularBar").activeSelf);
            Assert.True(Child(shop, "jewelPage/jewel_3/bestValueBar").activeSelf);
            Assert.False(Child(shop, "jewelPage/jewel_1/bestValueBar").activeSelf);
            // Without an approval the tap pays nothing and jewels stay at 0. After the approval,
            // the same pack adds 100.
            Tap(shop, "jewelPage/jewel_1/buyButton");
            Assert.Equal(0, EconomyTests.Jewels);
            FakeStore.ApproveNextPurchaseForTest();
            Tap(shop, "jewelPage/jewel_1/buyButton");
            Assert.Equal(100, EconomyTests.Jewels);

            // Items and hearts for jewels.
            Tap(shop, "tabs/itemTab");
            Tap(shop, "itemPage/jumpGroup/jump_3/button");
            Assert.Equal(3, EconomyTests.Inventory.GetItem("jump").safeCount.Value);
            Assert.Equal("Jump", Child(shop, "itemPage/jumpGroup/nameText").GetComponent<Text>().text);
            Tap(shop, "tabs/heartTab");
            // Two hearts are taken away first. Buying heart_1 then ends at 4 hearts, so 3 were
            // left after the cheat. From 100 jewels, the jump pack and heart_1 together leave 80,
            // and heart_1's tag reads 10.
            EconomyTests.Cheat("ConsumeHeart 2");
            Tap(shop, "heartPage/nonPremiumLayer/heart_1/buyButton");
            Assert.Equal(4, EconomyTests.Hearts.GetHeartCount());
            Assert.Equal(80, EconomyTests.Jewels);
            Assert.Equal("10", Child(shop, "heartPage/nonPremiumLayer/heart_1/priceTag/priceText").GetComponent<Text>().text);
            // A video for a heart.
            Tap(shop, "heartPage/nonPremiumLayer/heartAd/buyButton");
            // The video's heart arrives over later frames, so the count is polled for up to 600
            // frames until it reaches 5.
            Assert.True(Frames.RunUntil(() => EconomyTests.Hearts.GetHeartCount() == 5, 600));
        }

        [Fact]
        public void An_empty_high_jump_button_opens_the_item_page_where_its_pack_is_bought()
        {
            // PlaySteps.Play(4) starts level 4. Skill buttons are only tapped once the character
            // accepts skill input.
            var game = PlaySteps.Play(4);
            Assert.True(Frames.RunUntil(() => game.Character.IsSkillInputable, 120));
            // With 20 added and 5 left after the purchase, the vjump_3 pack cost 15 when no jewels
            // were held before.
            EconomyTests.Inventory.IncreaseJewel(20);
            Assert.True(PlaySteps.Tap("VJumpSkillItem/button"));
            var shop = WorldMapTests.WaitPopup<ShopPopup>();
            Assert.True(Child(shop, "itemPage").activeSelf);
            Tap(shop, "itemPage/vjumpGroup/vjump_3/button");
            Assert.Equal(3, EconomyTests.Inventory.GetItem("vjump").safeCount.Value);
            Assert.Equal(5, EconomyTests.Jewels);
        }

        [Fact]
        public void A_jewel_pack_bought_in_the_paused_game_closes_its_spinner()
        {
            var game = PlaySteps.Play(4);
            // Escape pauses the level, and the shop opened from there runs with timeScale at 0.
            // The spinner wait below therefore has to end with scaled time standing still.
            Input.PressKey(KeyCode.Escape);
            Assert.True(PlaySteps.Tap("shopButton"));
            var shop = WorldMapTests.WaitPopup<ShopPopup>();
            Assert.Equal(0f, Time.timeScale);
            FakeStore.ApproveNextPurchaseForTest();
            Tap(shop, "jewelPage/jewel_1/buyButton");
            Assert.Equal(100, EconomyTests.Jewels);
            Assert.True(Frames.RunUntil(() => PopupSystems.Overlay.FindPopup<Spinner>() == null, 300));
            // Buying doesn't resume the level; it is still paused afterwards.
            Assert.True(game.IsPaused);
        }

        [Fact]
        public void Rewarded_video_gives_its_reward_unless_ads_fail_and_full_screen_ads_skip_premium()
        {
            GameBoot.Start();
            Reward got = null;
            // The callback only sets got, and got is polled afterwards because the reward comes
            // over later frames.
            RewardVideoHelper.OpenRewardVideo("hint", r => got = r);
            Assert.True(Frames.RunUntil(() => got != null, 300));

            RewardVideoHelper.PlayAndGetFreeCube();
            WorldMapTests.Tap(WorldMapTests.WaitPopup<ItemGetPopup>(), "okButton");
            // The item popup is closed with OK before the checks: the cube count is then 30 and no
            // ItemGetPopup remains.
            Assert.Equal(30, EconomyTests.Inventory.Cube.safeCount.Value);
            Assert.Null(PopupSystem.Default.FindPopup<ItemGetPopup>());

            // With ads made to fail, the video shows a message popup and never calls back, so got
            // stays null. RestoreAd undoes the cheat for the rest of the test.
            EconomyTests.Cheat("MakeAdFailed");
            got = null;
            RewardVideoHelper.OpenRewardVideo("hint", r => got = r);
            WorldMapTests.WaitPopup<MessagePopup>();
            Assert.Null(got);
            EconomyTests.Cheat("RestoreAd");

            // Back on the map from a level past the tutorial, a full-screen ad is shown (counted).
            var ads = GameBoot.Resolve<FullScreenAdManager>();
            // Clears up to level 5, so returning from level 5 counts as past the tutorial.
            GameBoot.Player.GetService<PlayerGameService>().__ClearLevels(5, false, false);
            BackToMapFromLevel(5);
            Assert.Equal(1, ads.GetViewCount());

            // At the promotion's count the map offers the upgrade instead of an ad.
            for (int i = 0; i < 4; i++)
            {
                // Four views by hand plus the one above make 5. The next return to the map offers
                // the upgrade popup, and the view count reads 0 again.
                ads.ShowAd();
            }
            BackToMapFromLevel(5);
            var upgrade = WorldMapTests.WaitPopup<PremiumUpgradePopup>();
            Assert.Equal(0, ads.GetViewCount());
            FakeStore.ApproveNextPurchaseForTest();
            WorldMapTests.Tap(upgrade, "buyButton");
            Assert.True(GameBoot.Resolve<PremiumChecker>().IsPremiumVersion);
            BackToMapFromLevel(5);
            // With premium bought, returning from a level adds no view; the count stays 0.
            Assert.Equal(0, ads.GetViewCount());
        }

        internal static void StartLevel(int level)
        {
            GameStartHelper.StartLevel(LevelId.WorldLevel(level), PlayerGameService.StartLevelOptions.NONE);
            // Waits up to 900 frames for three things: GameScene is active, its instance exists,
            // and the scene loader has finished.
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene" && GameScene.instance != null && !SceneLoader.IsLoading, 900));
        }

        static void BackToMapFromLevel(int level)
        {
            StartLevel(level);
            WorldMapTests.LoadMap();
        }

        [Fact]
        public void Prize_machine_gives_a_random_mascot_and_buying_the_last_of_a_set_completes_it()
        {
            GameBoot.Start();
            var mascots = GameBoot.Player.GetService<PlayerMascotService>();
            var inventory = EconomyTests.Inventory;
            Assert.Equal("max", mascots.ActiveMascotId);
            // bella isn't owned yet, so making it active throws, and the active mascot is still
            // max afterwards.
            Assert.Throws<StateOperationException>(() => mascots.SetActiveMascot("bella"));
            Assert.Equal("max", mascots.ActiveMascotId);

            inventory.IncreaseCube(100);
            var shop = OpenShop(ShopPopup.Category.MASCOT);
            Tap(shop, "mascotPage/gachaButton");
            WorldMapTests.WaitPopup<GachaPopup>();
            // The prize machine spends all 100 cubes and adds one mascot to max, giving 2 owned.
            Assert.Equal(0, inventory.Cube.safeCount.Value);
            Assert.Equal(2, inventory.GetOwnedMascotCount());
            // Single requires that exactly one of the three candidates was won.
            var won = new[] { "bella", "coco", "luna" }.Single(id => inventory.IsOwnedMascot_Unsafe(id));
            // The list turns to the prize, which the player then picks.
            CloseGacha();
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.TopPopup is ShopPopup, 600));
            // A condition that is always false just steps 60 frames. This lets the list finish
            // turning before selectButton is tapped.
            Frames.RunUntil(() => false, 60);
            Tap(shop, "mascotPage/selectButton");
            Assert.Equal(won, mascots.ActiveMascotId);
            // The shown name is the id with its first letter upper-cased, so coco shows as Coco.
            var name = char.ToUpper(won[0]) + won.Substring(1);
            Assert.Equal(name, Child(shop, "mascotPage/nameText").GetComponent<Text>().text);

            // The set h1 (coco, luna): buying its last mascot in the shop completes it.
            var last = inventory.IsOwnedMascot_Unsafe("luna") ? "coco" : "luna";
            // If luna is owned, coco is the one to buy; otherwise luna is. The other of the pair
            // is granted here, so exactly one of the set remains missing.
            inventory.EnsureMascot(last == "luna" ? "coco" : "luna");
            Assert.False(mascots.GetMascotSetState("h1").isCompleted);
            var hidden = GameBoot.Player.RootState.GetLevel(LevelId.HiddenLevel("h1", 1));
            Assert.Equal(LevelProgress.CLOSED, hidden.progress);
            // All 300 cubes are spent on the buy below, as the zero count afterwards shows.
            inventory.IncreaseCube(300);
            var index = GameBoot.Resolve<DataManager>().GetProvider<MascotDataProvider>().FindIndex(last);
            // The cell is matched by the mascot's index in MascotDataProvider, not by its name.
            var cell = shop.GetComponentsInChildren<ShopMascotItem>().Single(i => i.Index == index);
            WorldMapTests.Tap(cell, "button");
            Frames.RunUntil(() => false, 60);
            Tap(shop, "mascotPage/buyButton");
            CloseGacha();
            Assert.Equal("h1", WorldMapTests.WaitPopup<SetCompletePopup>().Prop.SetId);
            Assert.True(inventory.IsOwnedMascot_Unsafe(last));
            Assert.Equal(0, inventory.Cube.safeCount.Value);
            Assert.True(mascots.GetMascotSetState("h1").isCompleted);
            // Completing h1 also opens its hidden level and achieves collect_set_1.
            Assert.Equal(LevelProgress.OPENED, hidden.progress);
            Assert.True(GameBoot.Player.GetService<PlayerAchievementService>().GetState("collect_set_1").achieved);
        }
    }
}
