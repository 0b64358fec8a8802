/*
 * Static helpers that decide whether a level may start and then launch it. CheckHeart gates on the
 * heart count, and the Start, Restart and Retry methods ask PlayerGameService to update state and
 * then load GameScene with a GameSceneParam. Each launch runs inside a promise action with error
 * messages and a spinner, so if the service call throws, the scene is not loaded. StartLevel and
 * RestartLevel first play a heart-consuming animation when the heart feature is on; tutorial
 * starts and retries load directly.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityPromise;
using Backpack;

public static class GameStartHelper
{
    /// <summary>
    /// Read from the config on every use.
    /// </summary>
    private static bool ShowHeartSequence
    {
        get
        {
            return GameConfig.Default.features.heart;
        }
    }

    /// <summary>
    /// Returns false and opens a popup when the player cannot start a level. Only the NORMAL type
    /// is limited by the count; other heart types always pass.
    /// </summary>
    public static bool CheckHeart()
    {
        var playerStateManager = Locator.Resolve<PlayerStateManager>();
        var dataManager = Locator.Resolve<DataManager>();

        var playerHeartService = playerStateManager.GetService<PlayerHeartService>();
        var playerGameService = playerStateManager.GetService<PlayerGameService>();

        // Check if player has enough heart
        int heartCount = playerHeartService.GetHeartCount();
        var currentHeartType = playerHeartService.GetCurrentHeartType();
        // The check is <= 0, so a negative NORMAL count also blocks.
        bool notEnoughHeart = currentHeartType == HeartType.NORMAL && heartCount <= 0;

        int maxLevel = playerGameService.GetStayLevel();
        PlayRule playRule = dataManager.GetProvider<PlayRuleDataProvider>().PlayRule;

        if (notEnoughHeart == true)
        {
            // With free_heart_max_level 10, a stay level of 10 opens FreeHeartPopup and 11 opens
            // NoHeartPopup.
            if (maxLevel <= playRule.free_heart_max_level)
            {
                Popup<FreeHeartPopup, DefaultPopupProp>.Create().Open();
            }
            else
            {
                Popup<NoHeartPopup, NoHeartPopupProp>.Create().Open();
            }

            return false;
        }

        return true;
    }

    public static void StartLevel(LevelId levelId, PlayerGameService.StartLevelOptions levelOptions)
    {
        var gameService = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();

        UnityPromise.Promise.Action(() =>
        {
            // The scene parameters are built from what StartLevel returns, so a new level always
            // gets fresh parameters.
            var levelParameters = gameService.StartLevel(levelId, levelOptions);
            var sceneParam = CreateSceneParam(levelParameters);
            LoadLevelWithHeartSequence(sceneParam);
        })
        .HandleErrorMessages()
        .WithSpinner()
        .Run();
    }

    public static void StartTutorialLevelDirectly(LevelId levelId)
    {
        var gameService = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();

        UnityPromise.Promise.Action(() =>
        {
            // Tutorials use no start options and never play the heart animation.
            var levelParameters = gameService.StartLevel(levelId, PlayerGameService.StartLevelOptions.NONE);
            LoadLevel(CreateSceneParam(levelParameters));
        })
        .HandleErrorMessages()
        .WithSpinner()
        .Run();
    }

    public static void RestartLevel(LevelId levelId, GameSceneParam sceneParam)
    {
        var gameService = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();

        UnityPromise.Promise.Action(() =>
        {
            // Restart reuses the caller's sceneParam instead of building a new one.
            gameService.RestartLevel(levelId);
            LoadLevelWithHeartSequence(sceneParam);
        })
        .HandleErrorMessages()
        .WithSpinner()
        .Run();
    }

    public static void RetryLevel(LevelId levelId, GameSceneParam sceneParam)
    {
        var gameService = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();

        UnityPromise.Promise.Action(() =>
        {
            gameService.RetryLevel(levelId);
            LoadLevel(sceneParam);
        })
        .HandleErrorMessages()
        .WithSpinner()
        .Run();
    }

    private static Promise<object> PlayHeartSequence()
    {
        // get gameobjects for heart animation
        TopCanvas topCanvas = TopCanvas.instance;
        HeartBarController heartBarController = HeartBarController.instance;

        // heart bar controller가 아직 바인딩되지 않은 경우
        if (topCanvas == null || heartBarController == null)
        {
            // With no canvas or heart bar there is nothing to animate, so the promise resolves at
            // once and the level still loads.
            return Promise.Null();
        }

        var heartIcon = heartBarController.heartIcon;
        var redHeart = topCanvas.redHeart.gameObject;
        var blackHeart = topCanvas.blackHeart.gameObject;

        // The wave receives the icon's current x scale and 1.5 times it, so 0.8 and 1.2 for a
        // scale of 0.8, and is passed into the consume action as "heart_wave".
        var heartWave = ActionConverter.load(ActionManager.Get("action_icon_wave"), new Dictionary<string, object>
            {
                {"self", heartIcon},
                {"$normal_val", heartIcon.transform.localScale.x },
                {"$big_val", heartIcon.transform.localScale.x * 1.5f }
            });

        return new Promise<object>((resolve, reject) =>
        {
            // The promise resolves only from the action's OnComplete, so the level load waits for
            // the whole animation.
            ActionConverter.load(ActionManager.Get("action_consume_heart"), new Dictionary<string, object> {
                {"self", redHeart},
                {"black", blackHeart},
                {"$start_x", heartIcon.transform.position.x},
                {"$start_y", heartIcon.transform.position.y},
                {"$start_z", heartIcon.transform.position.z},
                {"$dst_x", 0f},
                {"$dst_y", 0f},
                {"show_blackboard", BlackBoard.instance.makeShowAction()},
                {"heart_wave", heartWave}
            }).SetUnscaled(true).OnComplete(() => { resolve(null); }).Play();
        });
    }

    private static GameSceneParam CreateSceneParam(LevelParameters levelParameters)
    {
        return new GameSceneParam() {
            levelParameters = levelParameters,
            watchSequenceInWorldMap = !levelParameters.hasCompletedBefore,
            cachedMapPkgs = null,
        };
    }


    private static void LoadLevelWithHeartSequence(GameSceneParam sceneParam)
    {
        // Both branches end in LoadLevel; the animation only delays it.
        if (ShowHeartSequence)
        {
            PlayHeartSequence().Then(() =>
            {
                LoadLevel(sceneParam);
            }).Run();
        }
        else
        {
            LoadLevel(sceneParam);
        }
    }

    private static void LoadLevel(GameSceneParam sceneParam)
    {
        // Every launch path ends in GameScene with the given parameters.
        SceneLoader.Load("GameScene", sceneParam);
    }
}
