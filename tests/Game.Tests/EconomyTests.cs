/*
 * Exercises the economy through the entry points a player reaches: debug console commands, popups
 * tapped by child name, and the two purchase managers. The helpers at the top look up the current
 * player's services on every access, so a mid-test reboot is picked up. Buy runs a purchase
 * promise frame by frame and turns a rejection into its StateOperationException error code, so
 * tests assert on codes instead of catching exceptions. The fake store completes a real-money
 * purchase only after ApproveNextPurchaseForTest. Rebooting with GameBoot.DataDir checks what was
 * saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityPromise;
using Xunit;

namespace Game.Tests
{
    // Hearts, jewel and cube purchases, real-money IAP, the premium upgrade, the free gift, and the
    // achievement reward.
    public class EconomyTests
    {
        /// <summary>
        /// Fetched on each access rather than cached, so calls after GameBoot.Start reach the
        /// service of the player that exists at that moment.
        /// </summary>
        internal static PlayerHeartService Hearts
        {
            get { return GameBoot.Player.GetService<PlayerHeartService>(); }
        }

        internal static PlayerInventoryService Inventory
        {
            get { return GameBoot.Player.GetService<PlayerInventoryService>(); }
        }

        internal static int Jewels
        {
            get { return Inventory.Jewel.safeCount.Value; }
        }

        // A line typed into the game's debug console.
        internal static void Cheat(string line)
        {
            var window = DebugWindow.Instance;
            window.OpenInput();
            // The console's input field is private, so reflection fetches it; typing the line and
            // pressing Enter sends it down the same submit path a user takes.
            var field = (InputField)typeof(DebugWindow).GetField("inputField", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
            Assert.True(field.TypeText(line) && field.PressEnter());
            // A predicate that never becomes true just runs two frames, so the command's effects
            // have settled before the caller asserts.
            Frames.RunUntil(() => false, 2);
        }

        // Runs the purchase; null when it went through, else the error code of its rejection.
        internal static int? Buy<T>(Promise<T> purchase)
        {
            var done = false;
            object reason = null;
            // A rejection whose error is null is stored as the string "null", so that it is still
            // seen as a rejection and fails the type check below instead of passing as success.
            purchase.Then((T x) => { done = true; }).Catch(e => { reason = e ?? "null"; done = true; }).Run();
            Assert.True(Frames.RunUntil(() => done, 300), "the purchase never ended");
            // Any rejection other than a StateOperationException fails the test here.
            return reason == null ? (int?)null : Assert.IsType<StateOperationException>(reason).ErrorCode;
        }

        [Fact]
        public void Hearts_charge_over_time_are_consumed_refilled_and_free_for_hours()
        {
            GameBoot.Start();
            var hearts = Hearts;
            // A new player starts with 5 hearts, and with hearts full no charge is pending.
            Assert.Equal(5, hearts.GetHeartCount());
            Assert.Null(hearts.GetNextTimeToCharge_utc());

            Cheat("ConsumeHeart 2");
            Assert.Equal(3, hearts.GetHeartCount());
            // An hour and a half later: one heart has charged, the half hour counts on.
            var state = GameBoot.Player.RootState.heart;
            // Moving the last use back by 1.5 charge periods stands for time passing: from 3
            // hearts one whole period adds a fourth, and the next charge waits for the other half
            // period. For example, a 1800 s charge time leaves about 900 s.
            state.lastUsedTimeUtc = state.lastUsedTimeUtc.AddSeconds(-1.5 * state.chargeTimeSec);
            Assert.Equal(4, hearts.GetHeartCount());
            var wait = (hearts.GetNextTimeToCharge_utc().Value - DateTime.UtcNow).TotalSeconds;
            // The 60 s lower margin allows for the time that passes between moving the timestamp
            // and reading the wait.
            Assert.InRange(wait, 0.5 * state.chargeTimeSec - 60, 0.5 * state.chargeTimeSec);

            // A refill from 4 hearts reaches 5, and a second refill on full hearts is refused with
            // FULL_HOURLY_HEART.
            Assert.Equal(1, hearts.RefillHearts());
            Assert.Equal(5, hearts.GetHeartCount());
            Assert.Equal(StateOperationError.FULL_HOURLY_HEART, Assert.Throws<StateOperationException>(() => hearts.RefillHearts()).ErrorCode);

            // Out of hearts: no level starts; a player of the first levels is offered a free heart.
            Cheat("ConsumeHeart 5");
            Assert.False(hearts.IsHeartAvailable());
            // Stay level is still 1, so the refusal opens FreeHeartPopup, whose button gives back
            // all 5 hearts.
            Assert.False(GameStartHelper.CheckHeart());
            WorldMapTests.Tap(WorldMapTests.WaitPopup<FreeHeartPopup>(), "getButton");
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.TopPopup == null, 600));
            Assert.Equal(5, hearts.GetHeartCount());
            // Two frames let the heart bar redraw before its label is read.
            Frames.RunUntil(() => false, 2);
            Assert.Equal("5", HeartBarController.instance.transform.Find("countText").GetComponent<Text>().text);

            // Free hours: hearts are not used up and can't be added.
            Cheat("ConsumeHeart 5");
            // While free hours last the count can sit at 0 and CheckHeart still passes, but adding
            // hearts throws.
            Cheat("SetHeartTime 10");
            Assert.Equal(HeartType.FREE_HOURS, hearts.GetCurrentHeartType());
            Cheat("ConsumeHeart 1");
            Assert.Equal(0, hearts.GetHeartCount());
            Assert.True(GameStartHelper.CheckHeart());
            Assert.Throws<StateOperationException>(() => hearts.IncreaseHeart(1));
        }

        [Fact]
        public void Starting_a_level_takes_a_heart_unless_the_heart_feature_is_off()
        {
            GameBoot.Start();
            // Marks levels up to 5 as cleared, so level 5 can be started from the map.
            GameBoot.Player.GetService<PlayerGameService>().__ClearLevels(5, false, false);
            ShopTests.StartLevel(5);
            Assert.Equal(4, Hearts.GetHeartCount());

            // With the heart feature off in the config, starting a level takes no heart and the
            // shop hides its heart tab; the map is reloaded before the next start.
            GameConfig.Default.features.heart = false;
            WorldMapTests.LoadMap();
            ShopTests.StartLevel(5);
            Assert.Equal(4, Hearts.GetHeartCount());
            ShopPopupHelper.GoShop(ShopPopup.Category.JEWEL);
            Assert.False(WorldMapTests.WaitPopup<ShopPopup>().transform.Find("tabs/heartTab").gameObject.activeSelf);
        }

        [Fact]
        public void No_heart_popup_sells_a_heart_for_jewels_and_gives_one_for_a_video()
        {
            GameBoot.Start();
            // Stay level 6 is past the levels offered a free heart, so NoHeartPopup opens instead.
            GameBoot.Player.RootState.game.stayLevel = 6;
            Cheat("ConsumeHeart 5");
            Inventory.IncreaseJewel(15);

            Assert.False(GameStartHelper.CheckHeart());
            var popup = WorldMapTests.WaitPopup<NoHeartPopup>();
            // One heart costs 10 jewels here: 15 jewels become 5.
            WorldMapTests.Tap(popup, "refillBtn");
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.TopPopup == null, 600));
            Assert.Equal(1, Hearts.GetHeartCount());
            Assert.Equal(5, Jewels);

            // Too few jewels for another: no heart, no jewels taken.
            Cheat("ConsumeHeart 1");
            Assert.False(GameStartHelper.CheckHeart());
            popup = WorldMapTests.WaitPopup<NoHeartPopup>();
            // The refused tap leaves the popup open, so the same popup object is used for the
            // video button.
            WorldMapTests.Tap(popup, "refillBtn");
            Assert.Equal(0, Hearts.GetHeartCount());
            Assert.Equal(5, Jewels);

            WorldMapTests.Tap(popup, "watchAdBtn");
            // The video reward arrives over frames, so the test waits first for the heart and then
            // for the popup to close.
            Assert.True(Frames.RunUntil(() => Hearts.GetHeartCount() == 1, 600));
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<NoHeartPopup>() == null, 600));
        }

        [Fact]
        public void Jewel_purchase_spends_jewels_grants_the_item_and_refuses_without_money_or_room()
        {
            GameBoot.Start();
            var shop = GameBoot.Resolve<GamePurchaseManager>();
            var jump = Inventory.GetItem("jump");

            // With no jewels the purchase is rejected with code 10 and no jump item is granted.
            Assert.Equal(10, Buy(shop.ExecutePurchaseWithoutAsk("jump_3")));
            Assert.Equal(0, jump.safeCount.Value);

            Inventory.IncreaseJewel(25);
            var saved = Path.Combine(GameBoot.DataDir, "saved_game");
            // The save is deleted first to show that a successful purchase writes it right away,
            // not only on pause.
            File.Delete(saved);
            Assert.Null(Buy(shop.ExecutePurchaseWithoutAsk("jump_3")));
            // jump_3 costs 10 jewels and grants 3: 25 jewels become 15, and 0 items become 3.
            Assert.Equal(15, Jewels);
            Assert.Equal(3, jump.safeCount.Value);
            Assert.True(File.Exists(saved));

            // Past the item's cap (99), and a heart while hearts are full: refused, nothing paid.
            Inventory.__SetItem("jump", 97);
            // 97 plus 3 would pass the cap of 99, so the purchase is refused whole, not clipped;
            // heart_1 with hearts full is refused in the same way, and neither takes jewels.
            Assert.Equal(53, Buy(shop.ExecutePurchaseWithoutAsk("jump_3")));
            Assert.Equal(51, Buy(shop.ExecutePurchaseWithoutAsk("heart_1")));
            Assert.Equal(97, jump.safeCount.Value);
            Assert.Equal(15, Jewels);
            Assert.Null(shop.GetProductData("no_such_product"));

            // A heart once one is used.
            Cheat("ConsumeHeart 1");
            // heart_1 costs 10: 15 jewels become 5 and hearts go from 4 back to 5.
            Assert.Null(Buy(shop.ExecutePurchaseWithoutAsk("heart_1")));
            Assert.Equal(5, Hearts.GetHeartCount());
            Assert.Equal(5, Jewels);

            // A full refill.
            Cheat("ConsumeHeart 3");
            Inventory.IncreaseJewel(40);
            // A refill from 1 heart costs 40 here: 45 jewels become 5.
            Assert.Null(Buy(shop.ExecutePurchaseWithoutAsk("heart_refill")));
            Assert.Equal(5, Hearts.GetHeartCount());
            Assert.Equal(5, Jewels);

            // An hour of free hearts, and a second hour on top of it.
            Inventory.IncreaseJewel(60);
            // Each hour costs 30 (65 jewels become 5), and the second hour extends the first, so
            // free hearts end about 120 minutes from now.
            Assert.Null(Buy(shop.ExecutePurchaseWithoutAsk("heart_time_1")));
            Assert.Null(Buy(shop.ExecutePurchaseWithoutAsk("heart_time_1")));
            Assert.Equal(HeartType.FREE_HOURS, Hearts.GetCurrentHeartType());
            Assert.InRange((Hearts.GetFreeLimitTime_utc() - DateTime.UtcNow).TotalMinutes, 119, 120);
            Assert.Equal(5, Jewels);
        }

        [Fact]
        public void Real_money_jewels_are_refused_unpaid_and_granted_and_saved_once_approved()
        {
            GameBoot.Start();
            var iap = GameBoot.Resolve<IapPurchaseManager>();
            // Past the jewel cap the store is not even asked.
            Inventory.__SetItem("jewel", 99950);
            // The jewel balance is close to the cap, so the purchase is rejected with 50 before
            // the store is asked.
            Assert.Equal(50, Buy(iap.ExecutePurchase("jewel_1")));
            Inventory.ConsumeJewel(99950);
            // Without an approval the fake store does not complete the purchase (200), and a
            // forced decline gives 201; neither grants jewels.
            Assert.Equal(200, Buy(iap.ExecutePurchase("jewel_1")));
            FakeStore.FailNextPurchaseForTest(PurchaseFailureReason.PaymentDeclined);
            Assert.Equal(201, Buy(iap.ExecutePurchase("jewel_1")));
            Assert.Equal(0, Jewels);

            FakeStore.ApproveNextPurchaseForTest();
            // jewel_2 grants 550 jewels onto a balance of 0.
            Assert.Null(Buy(iap.ExecutePurchase("jewel_2")));
            Assert.Equal(550, Jewels);
            // The approval was for that one purchase only.
            Assert.Equal(200, Buy(iap.ExecutePurchase("jewel_1")));
            Assert.Equal(550, Jewels);

            // A reboot from the same directory reads 550 back, so the approved purchase was saved.
            GameBoot.Start(GameBoot.DataDir);
            Assert.Equal(550, Jewels);
        }

        [Fact]
        public void Premium_comes_only_from_an_approved_upgrade_returns_at_login_and_goes_on_refund()
        {
            GameBoot.Start();
            var flag = GameBoot.Player.GetService<PlayerFlagService>();
            Assert.False(GameBoot.Resolve<PremiumChecker>().IsPremiumVersion);
            // Out of hearts, the no-heart popup promotes the upgrade.
            GameBoot.Player.RootState.game.stayLevel = 6;
            Cheat("ConsumeHeart 5");
            Assert.False(GameStartHelper.CheckHeart());
            var noHeart = WorldMapTests.WaitPopup<NoHeartPopup>();
            // The upgrade button inside the no-heart popup becomes active over several frames, so
            // the test waits for it before tapping.
            Assert.True(Frames.RunUntil(() => noHeart.transform.Find("premiumPanel/panel/button").gameObject.activeInHierarchy, 300));
            WorldMapTests.Tap(noHeart, "button");
            var upgrade = WorldMapTests.WaitPopup<PremiumUpgradePopup>();
            // Without a store approval this tap changes nothing: no premium flag, normal hearts,
            // and gates still present.
            WorldMapTests.Tap(upgrade, "buyButton");
            Assert.False(GameBoot.Resolve<PremiumChecker>().IsPremiumVersion);
            Assert.False(flag.BoughtPremium);
            Assert.Equal(HeartType.NORMAL, Hearts.GetCurrentHeartType());
            Assert.NotEmpty(GameBoot.Resolve<WorldDataManager>().GetAllGateDatas());

            // Once approved, the upgrade sets BoughtPremium, closes the no-heart popup, makes
            // hearts unlimited, raises the video cube reward from 30 to 60 and removes every gate.
            FakeStore.ApproveNextPurchaseForTest();
            WorldMapTests.Tap(upgrade, "buyButton");
            Assert.True(flag.BoughtPremium);
            Assert.True(GameBoot.Resolve<PremiumChecker>().IsPremiumVersion);
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<NoHeartPopup>() == null, 300));
            Assert.Equal(HeartType.UNLIMITED, Hearts.GetCurrentHeartType());
            Assert.True(GameStartHelper.CheckHeart());
            Assert.Equal(60, GameBoot.Player.GetService<PlayerRewardVideoService>().GetRewardCubeCount());
            Assert.Empty(GameBoot.Resolve<WorldDataManager>().GetAllGateDatas());
            ShopPopupHelper.GoShop(ShopPopup.Category.HEART);
            var shop = WorldMapTests.WaitPopup<ShopPopup>();
            Assert.False(shop.transform.Find("heartPage/nonPremiumLayer").gameObject.activeSelf);
            Assert.True(shop.transform.Find("heartPage/premiumLayer").gameObject.activeSelf);
            // Bought once only.
            FakeStore.ApproveNextPurchaseForTest();
            // Even with an approval, a second premium_upgrade is rejected with 203.
            Assert.Equal(203, Buy(GameBoot.Resolve<IapPurchaseManager>().ExecutePurchase("premium_upgrade")));

            // Premium and unlimited hearts come back after a reboot from the saved data.
            GameBoot.Start(GameBoot.DataDir);
            Assert.True(GameBoot.Resolve<PremiumChecker>().IsPremiumVersion);
            Assert.Equal(HeartType.UNLIMITED, Hearts.GetCurrentHeartType());

            // A refund from the console undoes all of it, including the video reward and the
            // gates.
            Cheat("RefundPremium");
            Assert.False(GameBoot.Resolve<PremiumChecker>().IsPremiumVersion);
            Assert.False(GameBoot.Player.GetService<PlayerFlagService>().BoughtPremium);
            Assert.Equal(30, GameBoot.Player.GetService<PlayerRewardVideoService>().GetRewardCubeCount());
            Assert.NotEmpty(GameBoot.Resolve<WorldDataManager>().GetAllGateDatas());
        }

        [Fact]
        public void Free_gift_gives_cubes_from_the_table_then_waits()
        {
            GameBoot.Start();
            var gifts = GameBoot.Player.GetService<PlayerGiftService>();
            // Taken before the claim, so the next-gift time is measured from a point no later than
            // the claim itself.
            var before = DateTime.UtcNow;
            Cheat("GetFreeGift");
            // Cubes start empty here, so the count equals the single gift, which is one of the
            // table's 10, 20 or 50.
            Assert.Contains(Inventory.Cube.safeCount.Value, new[] { 10, 20, 50 });
            // The wait is the table's entry for the gift count (1 here: 30 minutes).
            var wait = (gifts.GetNextGiftTimeUtc() - before).TotalMinutes;
            Assert.InRange(wait, 30, 31);

            var cubes = Inventory.Cube.safeCount.Value;
            // A claim before the wait is over throws and grants nothing.
            Assert.Throws<StateOperationException>(() => gifts.GetFreeGift());
            Assert.Equal(cubes, Inventory.Cube.safeCount.Value);

            // ResetGift clears the wait, but the gift count moves on to 2, whose wait is 60
            // minutes, still measured from the same starting point.
            Cheat("ResetGift");
            Assert.Contains(gifts.GetFreeGift().cube, new[] { 10, 20, 50 });
            Assert.InRange((gifts.GetNextGiftTimeUtc() - before).TotalMinutes, 60, 61);
        }

        [Fact]
        public void Completed_achievement_pays_its_jewels_once_when_claimed_from_its_row()
        {
            GameBoot.Start();
            var service = GameBoot.Player.GetService<PlayerAchievementService>();
            var data = GameBoot.Resolve<DataManager>().GetProvider<AchievementDataProvider>().GetItem("world_1_clear");
            var state = service.GetState("world_1_clear");
            // An achievement that is not complete can't be claimed.
            Assert.Throws<StateOperationException>(() => service.ClaimAchievement("world_1_clear"));

            Cheat("CompleteAchievement world_1_clear");
            Assert.True(state.achieved);
            Assert.True(service.HasUnclaimedAchievements());

            // The list row is built by hand on a new GameObject and given the achievement's data
            // and state, so the claim button can be tested without opening the achievements popup.
            var row = new GameObject("achievementRow").AddComponent<AchievementListItem>();
            row.Initialize(null);
            row.SetData(data, state);
            // Passing true includes inactive objects, so the button is found whatever state its
            // parents are in.
            var claim = row.GetComponentsInChildren<Transform>(true).First(t => t.name == "claimBtn").gameObject;
            Assert.True(EventSystem.Click(claim));
            Frames.RunUntil(() => false, 120);
            Assert.True(state.claimed);
            Assert.True(row.transform.Find("achievedGroup").gameObject.activeSelf);
            Assert.False(row.transform.Find("rewardGroup").gameObject.activeSelf);
            // world_1_clear pays 5 jewels into an empty wallet; a second claim throws and the
            // balance stays at 5.
            Assert.Equal(5, Jewels);
            Assert.False(service.HasUnclaimedAchievements());
            Assert.Throws<StateOperationException>(() => service.ClaimAchievement("world_1_clear"));
            Assert.Equal(5, Jewels);
        }
    }
}
