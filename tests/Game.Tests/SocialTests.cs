/*
 * Exercises the social features end to end. It covers login through SocialGamingMediator and the
 * gaming bridge, progress and scores on the game server, and hearts, requests and keys posted
 * between players and claimed in the inbox. It also covers share images, achievements, records and
 * the rating prompt. Await steps frames until a promise ends and fails the test on rejection, so
 * it only fits calls expected to succeed. Find and Press locate buttons by name, inactive ones
 * included. Tests that change process-wide state, such as the Facebook user, the api version, a
 * log handler or Console.Out, restore it in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SocialGaming;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityPromise;
using Xunit;

namespace Game.Tests
{
    // Facebook login over the game server, friend leaderboard and hearts, inbox, share,
    // achievements and records, rating prompt.
    public class SocialTests
    {
        /// <summary>
        /// Both outcomes set done, so the frame loop stops either way; then any rejection fails the
        /// test and the resolved value is returned.
        /// </summary>
        internal static T Await<T>(Promise<T> promise)
        {
            var done = false;
            object error = null;
            var value = default(T);
            promise.Then(x => { value = x; done = true; }).Catch(e => { error = e; done = true; }).Run();
            Assert.True(Frames.RunUntil(() => done), "the promise never ended");
            Assert.Null(error);
            return value;
        }

        internal static Transform Find(Transform root, string name)
        {
            // The true flag includes inactive children. Null comes back when no transform has that
            // name.
            return root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name);
        }

        /// <summary>Taps the named button of the popup on top of the scene's popups.</summary>
        internal static void Press(string button)
        {
            var top = PopupSystem.Default.TopPopup;
            Assert.NotNull(top);
            Assert.True(EventSystem.Click(Find(top.transform, button).gameObject), button);
            // Steps two frames so the click's effects, such as the next popup opening, are in
            // place before the caller checks them.
            Frames.RunUntil(() => false, 2);
        }

        static IGamingBridge Bridge
        {
            // Resolved on every use, so it follows the current boot when a test starts the game
            // more than once.
            get { return GameBoot.Resolve<IGamingBridge>(); }
        }

        internal static void BootAndLogIn()
        {
            GameBoot.Start();
            // Authorize must resolve without error before the bridge is expected to report the
            // player as authorized.
            Await(GameBoot.Resolve<SocialGamingMediator>().Authorize());
            Assert.True(Bridge.IsAuthorized());
        }

        [Fact]
        public void Login_popup_signs_in_with_Facebook_and_replaces_the_server_scores()
        {
            GameBoot.Start();
            // With levels up to 2 cleared, the top popup's OK is what starts the sign-in, and
            // authorization is polled afterwards.
            GameBoot.Player.GetService<PlayerGameService>().__ClearLevels(2, true, false);
            var mediator = GameBoot.Resolve<SocialGamingMediator>();
            Assert.False(mediator.CheckAuthorized());
            Press("okButton");
            Assert.True(Frames.RunUntil(() => Bridge.IsAuthorized()));
            Assert.Equal("fb@100000000000001", Bridge.GetUserGameId());
            // The server's progress follows the best scores sent; a level the device hasn't
            // cleared leaves it when they are sent again.
            Await(Bridge.UpdateProgressAndScore("3", 5));
            Await(mediator.UpdateProgressAndScores());
            var progress = Await(GameBoot.Resolve<GamingService>().GetProgresses(new List<object> { Bridge.GetUserGameId() }));
            Assert.Equal(2, Assert.Single(progress).worldLevel);
            Await(Bridge.CheckHealth());
        }

        [Fact]
        public void A_saved_login_resumes_at_start_even_with_the_server_down_but_an_outdated_app_signs_out()
        {
            BootAndLogIn();
            // The app is paused before the loop reset, and the restart reuses the same data
            // directory; the login is expected to survive both.
            PlayerLoop.SendApplicationPause(true);
            var dir = GameBoot.DataDir;
            PlayerLoop.Reset();
            // The restart points at a free port with no server behind it. Once the touchScreen
            // button is interactable, the player is still authorized.
            Host.Boot.Start(dir, "http://127.0.0.1:" + GameServerFixture.FreePort());
            Assert.True(Frames.RunUntil(() => GameObject.Find("touchScreen") != null && GameObject.Find("touchScreen").GetComponent<EvledorButton>().interactable, 900));
            Assert.True(GameBoot.Resolve<IGamingBridge>().IsAuthorized());

            // With an api version the server rejects, the restart shows a message popup in the
            // overlay and drops the login. finally restores 1.0.0 for later tests.
            GamingService.apiVersion = "0.0.0";
            try
            {
                PlayerLoop.Reset();
                Host.Boot.Start(dir, GameServerFixture.Url);
                Assert.True(Frames.RunUntil(() => PopupSystems.Overlay.TopPopup is MessagePopup, 900));
                Assert.False(GameBoot.Resolve<IGamingBridge>().IsAuthorized());
            }
            finally
            {
                GamingService.apiVersion = "1.0.0";
            }
        }

        [Fact]
        public void Two_friends_on_one_server_a_heart_sent_by_one_is_in_the_others_inbox()
        {
            try
            {
                // Sets the SDK's current user and friend list. Each BootAndLogIn then signs in as
                // that user, so both players share one server.
                Facebook.Unity.FB.SetUser("2001", "Ann", new Dictionary<string, string> { { "2002", "Bob" } });
                BootAndLogIn();
                Assert.True(Await(Bridge.SendHeart()));

                Facebook.Unity.FB.SetUser("2002", "Bob", new Dictionary<string, string> { { "2001", "Ann" } });
                BootAndLogIn();
                GameBoot.Player.GetService<PlayerGameService>().__ClearLevels(3, false, false);
                WorldMapTests.LoadMap();
                // Popups shown on loading the map are dismissed, so the click reaches the inbox
                // button.
                PopupSystem.Default.DismissAll();
                Assert.True(EventSystem.Click("inboxButton"));
                var inbox = WorldMapTests.WaitPopup<InboxPopup>();
                Assert.True(Frames.RunUntil(() => inbox.GetComponentsInChildren<InboxListItem>().Length == 1));
                var post = inbox.GetComponentInChildren<InboxAdapter>().Posts[0];
                Assert.Equal("heart", post.title);
                Assert.Equal("Ann", Bridge.GetName(post.senderId));
                // Taken, its popup's OK (the box checked) sends a heart back to Ann.
                GameBoot.Player.GetService<PlayerHeartService>().ConsumeHeart(1);
                Assert.True(EventSystem.Click(Find(inbox.GetComponentInChildren<InboxListItem>().transform, "claimButton").gameObject));
                WorldMapTests.Tap(WorldMapTests.WaitPopup<ItemGetPopup>(), "okButton");
                // The poll waits until the item popup has closed and the sender is among the
                // recent heart recipients. That is how the heart sent back is observed.
                Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<ItemGetPopup>() == null && Await(Bridge.GetRecentlySentIds("heart")).Contains(post.senderId)));
            }
            finally
            {
                // Restores the SDK's local user with no friends, so later tests don't run as the
                // second player.
                Facebook.Unity.FB.SetUser(Facebook.Unity.FB.LocalUserId, Facebook.Unity.FB.LocalUserName, new Dictionary<string, string>());
            }
        }

        [Fact]
        public void Friend_ranks_are_dense_and_the_start_popup_shows_the_players_best()
        {
            BootAndLogIn();
            var self = Bridge.GetUserGameId();
            // The scores are given unsorted, with the player and fb@3 tied at 90.
            var items = new LeaderboardItemFactory(Bridge).MakeLeaderboardItems(new List<ScoreInfo>
            {
                new ScoreInfo { gameId = "fb@2", score = 70 },
                new ScoreInfo { gameId = "fb@3", score = 90 },
                new ScoreInfo { gameId = self, score = 90 },
                new ScoreInfo { gameId = "fb@4", score = 50 },
            });
            // The rows are sorted by score, high first, and the player leads the tie: the player
            // and fb@3 (90), then fb@2 (70), then fb@4 (50).
            Assert.Equal(new[] { self, "fb@3", "fb@2", "fb@4" }, items.Select(x => x.gameId));
            // Ranks are dense: the tie shares rank 1 and the next score gets 2, not 3.
            Assert.Equal(new[] { 1, 1, 2, 3 }, items.Select(x => x.rank));

            GameBoot.Player.GetService<PlayerGameService>().__ClearLevels(1, true, false);
            Popup<GameStartPopup, GameStartPopupProp>.Create().SetLevelId(LevelId.WorldLevel(1)).Open();
            var bar = Find(PopupSystem.Default.TopPopup.transform, "bar0");
            // bar0 is the player's own row. It fills in over later frames, so the test waits until
            // it is active and shows 999, then checks rank 1.
            Assert.True(Frames.RunUntil(() => bar.gameObject.activeSelf && Find(bar, "scoreText").GetComponent<UnityEngine.UI.Text>().text == "999"));
            Assert.Equal("1", Find(bar, "rankText").GetComponent<UnityEngine.UI.Text>().text);
            // The player can't send a heart to themself; with no friends, the others are invite slots.
            Assert.False(Find(bar, "heartButton").gameObject.activeSelf);
            Assert.True(Find(Find(PopupSystem.Default.TopPopup.transform, "bar1"), "inviteButton").gameObject.activeSelf);
        }

        [Fact]
        public void A_heart_sent_to_oneself_from_the_test_popup_is_claimed_in_the_inbox()
        {
            BootAndLogIn();
            // Deletes every existing post, so the inbox holds only the heart sent below.
            foreach (var post in Await(Bridge.GetPosts()))
            {
                Await(Bridge.DeletePost(post.idx));
            }
            var hearts = GameBoot.Player.GetService<PlayerHeartService>();
            var count = hearts.GetHeartCount();

            Assert.True(EventSystem.Click("ninjaButton"));
            Frames.RunUntil(() => false, 2);
            // Picks the test popup's row by its exact title text.
            var row = PopupSystem.Default.TopPopup.GetComponentsInChildren<TestListItem>().First(x => x.titleText.text == "나에게 하트 보내기");
            Assert.True(EventSystem.Click(row.testButton.gameObject));
            // The sent heart shows up as exactly one unread post on the server.
            Assert.True(Frames.RunUntil(() => Await(Bridge.GetInboxStatus()).unreadCount == 1));
            PopupSystem.Default.DismissAll();

            Popup<InboxPopup, DefaultPopupProp>.Create().Open();
            var inbox = (InboxPopup)PopupSystem.Default.TopPopup;
            Assert.True(Frames.RunUntil(() => inbox.GetComponentsInChildren<InboxListItem>().Length == 1));
            var claim = Find(inbox.GetComponentInChildren<InboxListItem>().transform, "claimButton").gameObject;
            // With full hearts the heart can't be taken: the error shows and the post stays unread.
            Assert.True(EventSystem.Click(claim));
            Assert.IsType<MessagePopup>(PopupSystems.Overlay.TopPopup);
            PopupSystems.Overlay.DismissAll();
            Assert.Equal(1, Await(Bridge.GetInboxStatus()).unreadCount);
            // Asking friends for hearts with no friends fails with a message.
            Assert.True(EventSystem.Click(Find(inbox.transform, "requestHeartButton").gameObject));
            // The message may open in either the overlay or the default popup system, so the poll
            // accepts both.
            Assert.True(Frames.RunUntil(() => PopupSystems.Overlay.TopPopup is MessagePopup || PopupSystem.Default.TopPopup is MessagePopup));
            PopupSystems.Overlay.DismissAll();

            // Using one heart makes room. The claim then brings the count back to its starting
            // value, leaves no unread post and removes the row.
            hearts.ConsumeHeart(1);
            Assert.True(EventSystem.Click(claim));
            Assert.True(Frames.RunUntil(() => hearts.GetHeartCount() == count));
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.TopPopup is ItemGetPopup));
            Assert.Equal(0, Await(Bridge.GetInboxStatus()).unreadCount);
            Assert.Empty(inbox.GetComponentsInChildren<InboxListItem>());
        }

        [Fact]
        public void A_key_post_opens_a_gate_locker_and_a_deleted_post_leaves_the_server()
        {
            BootAndLogIn();
            var game = GameBoot.Player.GetService<PlayerGameService>();
            // Clearing up to level 6 leaves the player staying at the gate before level 7.
            game.__ClearLevels(6, true, false);
            Assert.True(game.IsStayInGate());
            var self = new List<string> { Bridge.GetUserGameId() };
            var service = GameBoot.Resolve<GamingService>();
            foreach (var post in Await(Bridge.GetPosts()))
            {
                Await(Bridge.DeletePost(post.idx));
            }
            // A key for gate 7 and a heart request, both addressed to the player's own id, give
            // the inbox its two posts.
            Await(service.SendKey("7", self, -1));
            Await(service.SendHeartRequest(self));

            Popup<InboxPopup, DefaultPopupProp>.Create().Open();
            var inbox = (InboxPopup)PopupSystem.Default.TopPopup;
            Assert.True(Frames.RunUntil(() => inbox.GetComponentsInChildren<InboxListItem>().Length == 2));
            var rows = inbox.GetComponentsInChildren<InboxListItem>();
            var posts = inbox.GetComponentInChildren<InboxAdapter>().Posts;
            // Rows are tied to posts through their Index, so nothing rests on the order of the
            // list.
            var keyRow = rows.First(x => posts[x.Index].title == "key");
            // A request can be deleted; the delete reaches the server.
            Assert.True(EventSystem.Click(Find(rows.First(x => x != keyRow).transform, "deleteButton").gameObject));
            // Polls the server until only the key post remains.
            Assert.True(Frames.RunUntil(() => Await(Bridge.GetPosts()).Count == 1));

            Assert.True(EventSystem.Click(Find(keyRow.transform, "claimButton").gameObject));
            var gate = game.GetGateState(LevelId.WorldLevel(7));
            // Claiming the key opens locker 0 with SOCIAL progress and stores the sender, here the
            // player, as its friend id.
            Assert.True(Frames.RunUntil(() => gate.OpenLockerCount == 1));
            Assert.Equal(GateLockerProgress.SOCIAL, gate.GetLockerProgress(0));
            Assert.Equal(self[0], gate.GetLockerFriendId(0));
        }

        [Fact]
        public void Sharing_a_result_or_a_beaten_friend_writes_the_image_and_hands_it_to_the_share_sheet()
        {
            GameBoot.Start();
            var shared = new List<string>();
            // Shares are observed through log lines starting with [Share], which also name the
            // written file.
            Application.LogCallback onLog = (text, stack, type) => { if (text.StartsWith("[Share]")) shared.Add(text); };
            Application.logMessageReceived += onLog;
            try
            {
                GameBoot.Resolve<ShareManager>().ShareResult(new ResultShareParam { levelTitle = "1-3", levelId = LevelId.WorldLevel(3), stars = 3, score = 120, mascotId = "max" });
                // The result share must log within 10 frames; the friend-beaten share is given up
                // to 90.
                Assert.True(Frames.RunUntil(() => shared.Count == 1, 10));
                GameBoot.Resolve<ShareManager>().ShareFriendBeaten(new FriendBeatenShareParam { levelTitle = "1-3",
                    me = new FriendBeatenProfile { name = "Me", rank = 1, score = 150 }, other = new FriendBeatenProfile { name = "Friend", rank = 2, score = 120 } });
                Assert.True(Frames.RunUntil(() => shared.Count == 2, 90));
            }
            finally
            {
                // Unsubscribed in finally so the handler doesn't outlive the test.
                Application.logMessageReceived -= onLog;
            }
            var files = new[] { "share_result.png", "share_friend_beaten.png" };
            for (int i = 0; i < files.Length; i++)
            {
                var file = Path.Combine(GameBoot.DataDir, files[i]);
                Assert.Contains(file, shared[i]);
                // Each file is named in its log line, in share order, and must start with the PNG
                // signature bytes.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
            }
            // Each share counts in the records a second later.
            var record = GameBoot.Player.GetService<PlayerRecordService>().GetState("share");
            // Both shares count, so the share record reaches 2 within 90 frames.
            Assert.True(Frames.RunUntil(() => record.value == 2f, 90));
        }

        [Fact]
        public void Achievements_toast_when_reached_and_pay_their_reward_in_the_record_popup()
        {
            GameBoot.Start();
            var records = GameBoot.Player.GetService<PlayerRecordService>();
            var achievements = GameBoot.Player.GetService<PlayerAchievementService>();
            // After 99 increments, rotation_100 has count 99 and isn't achieved. One more
            // increment, checked again, achieves it.
            RecordManager.Incremental("rotation", 99f);
            AchievementManager.Check<IncrementalRecordAAction>();
            Assert.Equal(99, achievements.GetState("rotation_100").count);
            Assert.False(achievements.GetState("rotation_100").achieved);
            RecordManager.Incremental("rotation");
            AchievementManager.Check<IncrementalRecordAAction>();
            Assert.True(achievements.GetState("rotation_100").achieved);
            var title = GameBoot.Resolve<DataManager>().GetProvider<AchievementDataProvider>().GetItem("rotation_100").LocalizedTitle;
            // The toast starts with the localized achieved message for the title. No toast may
            // show an unresolved achievement. key.
            Assert.True(Frames.RunUntil(() => Host.Boot.Toasts.Any(x => x.StartsWith(Locale.Format("toast.achievement_achieved", title))), 300));
            Assert.DoesNotContain(Host.Boot.Toasts, x => x.Contains("achievement."));

            // Records keep their rule: min keeps the lowest, max the highest, each with its tag.
            records.RunRecordFunc("fastestLevelClear", 42f, "1-3");
            records.RunRecordFunc("fastestLevelClear", 50f, "1-4");
            records.RunRecordFunc("bestScore", 1200f, "2");
            records.RunRecordFunc("bestScore", 900f, "5");
            RecordManager.Incremental("totalPlaytime", 90000f);
            RecordManager.Incremental("totalPlaytime", 5f);

            // Jewels are read before the claim, so the reward can be checked as an increase.
            var jewels = GameBoot.Player.GetService<PlayerInventoryService>().Jewel.safeCount.UnsafeValue;
            Popup<RecordPopup, RecordPopupProp>.Create().Open();
            var popup = PopupSystem.Default.TopPopup;
            // Each row's Index picks its record id from the provider's items; the value is the
            // row's shown text.
            var shown = popup.GetComponentsInChildren<RecordListItem>().ToDictionary(
                x => GameBoot.Resolve<DataManager>().GetProvider<RecordDataProvider>().Items[x.Index].id,
                x => Find(x.transform, "contentText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("0:00:42 (1-3)", shown["fastestLevelClear"]);
            Assert.Equal("1,200 (2)", shown["bestScore"]);
            Assert.Equal("25:00:05", shown["totalPlaytime"]);
            // rotation shows 100 from the 99 + 1 increments above.
            Assert.Equal("100", shown["rotation"]);

            var row = popup.GetComponentsInChildren<AchievementListItem>().First(x => Find(x.transform, "titleText").GetComponent<UnityEngine.UI.Text>().text == title);
            Assert.True(EventSystem.Click(Find(row.transform, "claimBtn").gameObject));
            Assert.True(achievements.GetState("rotation_100").claimed);
            Assert.True(GameBoot.Player.GetService<PlayerInventoryService>().Jewel.safeCount.UnsafeValue > jewels);
        }

        [Fact]
        public void The_rating_prompt_asks_once_the_thresholds_are_met_and_again_only_past_the_last_level()
        {
            GameBoot.Start();
            var feedback = GameBoot.Resolve<UserFeedbackManager>();
            var flags = GameBoot.Player.GetService<PlayerFlagService>();
            // Each call misses one threshold by one step: 20 instead of 21 first, 2 instead of 3
            // next, then 1799 instead of 1800. None of them opens a popup.
            feedback.AskUserFeedbackIfPossible(20, 3, 30, 3600);
            feedback.AskUserFeedbackIfPossible(21, 2, 30, 3600);
            feedback.AskUserFeedbackIfPossible(21, 3, 30, 1799);
            Assert.Null(PopupSystem.Default.TopPopup);

            // With every threshold met, the fun question comes first and its OK leads to the
            // review question. Cancelling leaves the state PENDING.
            feedback.AskUserFeedbackIfPossible(21, 3, 30, 1800);
            Assert.Equal(Locale.Text("user_feedback.ask_fun_msg"), ((MessagePopup)PopupSystem.Default.TopPopup).Prop.Message);
            Press("okButton");
            Assert.Equal(Locale.Text("user_feedback.ask_review_msg"), ((MessagePopup)PopupSystem.Default.TopPopup).Prop.Message);
            Press("cancelButton");
            Assert.Equal((int)UserFeedbackState.PENDING, flags.UserFeedbackState);
            // Twenty frames let the closing popups finish before the next check.
            Frames.RunUntil(() => false, 20);

            // Declined: asked again only once the player is past the last level, and never after.
            feedback.AskUserFeedbackIfPossible(30, 3, 30, 9999);
            Assert.Null(PopupSystem.Default.TopPopup);
            feedback.AskUserFeedbackIfPossible(31, 0, 30, 0);
            Assert.IsType<MessagePopup>(PopupSystem.Default.TopPopup);
            Assert.Equal((int)UserFeedbackState.DONE, flags.UserFeedbackState);
            PopupSystem.Default.DismissAll();
            Frames.RunUntil(() => false, 20);
            feedback.AskUserFeedbackIfPossible(40, 3, 30, 9999);
            Assert.Null(PopupSystem.Default.TopPopup);
        }

        [Fact]
        public void A_three_star_result_at_level_22_after_30_minutes_asks_for_a_rating_whose_button_opens_the_store()
        {
            GameBoot.Start();
            var game = GameBoot.Player.GetService<PlayerGameService>();
            // For each of the gates at 7, 11 and 17, the level before it is cleared and three
            // jewel unlocks open it, so clearing up to 21 can pass all three.
            foreach (var gate in new[] { 7, 11, 17 })
            {
                game.__ClearLevels(gate - 1, true, false);
                for (int i = 0; i < 3; i++)
                {
                    game.UnlockLockerByJewel(LevelId.WorldLevel(gate));
                }
            }
            game.__ClearLevels(21, true, false);
            // The stay level is the one after the last cleared, 22.
            Assert.Equal(22, game.GetStayLevel());
            WorldMapTests.LoadMap();
            WorldMapTests.Tap(WorldMapTests.WaitPopup<CubeLevelResultPopup>(), "okButton"); // the re-clears played a cube round
            // Adds 1800 of playtime through the console, the same figure that just met the
            // threshold in the test above.
            PlaySteps.Console("AddPlaytime 1800");
            WorldMapTests.Tap(World3DScene.Instance.GetLevelObject(22), "display");
            WorldMapTests.Tap(WorldMapTests.WaitPopup<MessagePopup>(), "okButton"); // its boss appears first
            WorldMapTests.Tap(WorldMapTests.WaitPopup<GameStartPopup>(), "startButton");
            Assert.True(Frames.RunUntil(PlaySteps.Playing, 900));
            PlaySteps.Console("PerfectClear"); // 3 stars
            // The three-star clear of level 22, with the playtime added, is what brings up the fun
            // question.
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.TopPopup is MessagePopup, 900));
            Assert.Equal(Locale.Text("user_feedback.ask_fun_msg"), ((MessagePopup)PopupSystem.Default.TopPopup).Prop.Message);
            Press("okButton");
            Assert.Equal(Locale.Text("user_feedback.ask_review_msg"), ((MessagePopup)PopupSystem.Default.TopPopup).Prop.Message);
            // Console output is captured around the OK press so the opened address can be checked,
            // and it is restored in finally.
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output); // the stand-in's OpenURL prints the address it opens
            try
            {
                Press("okButton");
            }
            finally
            {
                Console.SetOut(stdout);
            }
            // The output must hold the review link followed by a newline, after the OpenURL
            // prefix.
            Assert.Contains("OpenURL: " + GameConfig.Default.GetAppReviewLink() + Environment.NewLine, output.ToString());
            // Accepting the review leaves the feedback state at DONE.
            Assert.Equal((int)UserFeedbackState.DONE, GameBoot.Player.GetService<PlayerFlagService>().UserFeedbackState);
        }
    }
}
