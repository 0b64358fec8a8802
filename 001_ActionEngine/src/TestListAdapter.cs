/*
 * Fills a debug list with named test actions. OnInitialize registers each test through _AddTest,
 * and GetItemCount and OnFillItem expose them by index. The tests throw an exception, clear player
 * state and go to LoginScene, or send the current user a heart, a heart request, a level 31 key,
 * or a key request. The social tests first call CheckAuthorized, which opens a "Not authed" popup
 * and stops the test when the bridge is not authorized.
 */
using System.Collections.Generic;
using UnityEngine;

using SocialGaming;

public sealed class TestListAdapter : EvledorListAdapter<TestListItem>
{
    /// <summary>
    /// Insertion order sets the row order; index i in OnFillItem reads entry i.
    /// </summary>
    private List<TestItem> testItems_ = new List<TestItem>();
    private IGamingBridge gamingBridge_;

    private class TestItem
    {
        public string name;
        public System.Action execute;
    }

    private void _AddTest(string name, System.Action execute)
    {
        var item = new TestItem();
        item.name = name;
        item.execute = execute;
        this.testItems_.Add(item);
    }

    protected override void OnInitialize()
    {
        // Kept in a field because CheckAuthorized and GetUserIdAsList read it when a test runs,
        // after OnInitialize has returned.
        this.gamingBridge_ = Backpack.Locator.Resolve<IGamingBridge>();

        var playerStateManager = Backpack.Locator.Resolve<PlayerStateManager>();
        var gamingService = Backpack.Locator.Resolve<GamingService>();

        this._AddTest("Exception 발생시키기", () =>
        {
            // Setting enabled through a null reference throws NullReferenceException when this
            // test runs.
            TestListAdapter obj = null;
            obj.enabled = true;
        });

        this._AddTest("탈퇴하기", () =>
        {
            // LoginScene is loaded inside Then, so only when Clear's chain reaches that step.
            playerStateManager.Clear()
                .Then(obj =>
                {
                    SceneLoader.Load("LoginScene");
                })
                .WithSpinner()
                .Run();
        });

        this._AddTest("나에게 하트 보내기", () =>
        {
            if (!this.CheckAuthorized())
            {
                return;
            }

            gamingService.SendHeart(this.GetUserIdAsList(), -1)
                .WithSpinner()
                .HandleErrorMessages()
                .Run();
        });

        this._AddTest("나에게 하트 요청 보내기", () =>
        {
            if (!this.CheckAuthorized())
            {
                return;
            }

            gamingService.SendHeartRequest(this.GetUserIdAsList())
                .WithSpinner()
                .HandleErrorMessages()
                .Run();
        });

        this._AddTest("나에게 레벨 31 장벽 열쇠 보내기", () =>
        {
            if (!this.CheckAuthorized())
            {
                return;
            }

            // Each send targets a one-element list that holds only the current user's game ID.
            gamingService.SendKey(LevelId.WorldLevel(31).ToResourceIdentifier(), this.GetUserIdAsList(), -1)
                .WithSpinner()
                .HandleErrorMessages()
                .Run();
        });

        this._AddTest("나에게 레벨 31 장벽 열쇠 요청 보내기", () =>
        {
            if (!this.CheckAuthorized())
            {
                return;
            }

            gamingService.SendKeyRequest(LevelId.WorldLevel(31).ToResourceIdentifier(), this.GetUserIdAsList())
                .WithSpinner()
                .HandleErrorMessages()
                .Run();
        });
    }

    private bool CheckAuthorized()
    {
        if (this.gamingBridge_.IsAuthorized())
        {
            return true;
        }

        Popup<MessagePopup, MessagePopupProp>.Create()
            .SetMessage("Not authed")
            .Open();
        return false;
    }

    private List<string> GetUserIdAsList()
    {
        return new List<string>
        {
            this.gamingBridge_.GetUserGameId(),
        };
    }

    public override int GetItemCount()
    {
        return this.testItems_.Count;
    }

    /// <summary>
    /// An index outside 0 to Count-1 throws, because the List indexer checks bounds.
    /// </summary>
    public override void OnFillItem(int index, TestListItem item)
    {
        var testItem = this.testItems_[index];
        item.SetTest(testItem.name, testItem.execute);
    }
}
