/*
 * Keeps the player's level progression in the shared RootState. That state covers which levels and
 * gates are closed, opened or completed, the level the player stays at, the tutorial flag, and a
 * rotating set of cube bonus levels. A level starts through StartLevel, which first advances the
 * stay-level gate's lockers by elapsed time, refuses closed levels, spends a heart and builds the
 * map package URIs. It finishes through CompleteLevel, which pays first-clear cubes, records the
 * result, opens the next level or gate, and refreshes the cube-level set. OnInitialize must run
 * before any other call, because it resolves every provider and service the methods use and hooks
 * the mascot-set and premium events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backpack;
using Puppy;
using Puppy.WorldData;
using SocialGaming;
using UnityEngine;

// [Dependencies]
// WorldDataManager
// DataManager
// ServiceManager
// GameConfig
// PremiumChecker

public sealed class PlayerGameService : PlayerStateServiceBase
{
    public PlayerGameService()
    {
    }
    
    /// <summary>
    /// Set to true by EnsureDefaultProgress and cleared by ApplyResultAndStepToNextLevel once the
    /// player advances past the play rule's last_tutorial_level.
    /// </summary>
    public bool IsPlayingTutorial
    {
        get
        {
            return RootState.game.playingTutorial;
        }
    }
    
    protected override void OnInitialize()
    {
        worldDataManager_ = Locator.Resolve<WorldDataManager>();
        playRuleProvider_ = DataManager.GetProvider<PlayRuleDataProvider>();
        mascotProvider_ = DataManager.GetProvider<MascotDataProvider>();
        
        heartService_ = ServiceManager.GetService<PlayerHeartService>();
        recordService_ = ServiceManager.GetService<PlayerRecordService>();
        inventoryService_ = ServiceManager.GetService<PlayerInventoryService>();
        gamingBridge_ = Locator.Resolve<IGamingBridge>();
        premiumChecker_ = Locator.Resolve<PremiumChecker>();
        
        var mascotService = ServiceManager.GetService<PlayerMascotService>();
        // Completing a mascot set opens that set's first hidden level through
        // EnsureHiddenLevelProgress.
        mascotService.OnMascotSetComplete += MascotService_OnMascotSetComplete;
        
        // 광고 제거를 구매하면 바로 다음 기차역 해금. 튜토리얼에서 광고 제거를 구매 가능하기 때문.
        premiumChecker_.OnPremiumUpgraded += PremiumChecker_OnPremiumUpgraded;
    }
    
    private void PremiumChecker_OnPremiumUpgraded()
    {
        EnsureStayLevelOpen();
    }
    
    /// <summary>
    /// Opens the world level at the stay level directly and leaves the gate state at that level
    /// untouched. OpenLevel only changes a CLOSED level, so repeated calls do nothing more.
    /// </summary>
    private void EnsureStayLevelOpen()
    {
        var stayLevel = GetStayLevel();
        OpenLevel(LevelId.WorldLevel(stayLevel));
    }
    
    private void MascotService_OnMascotSetComplete(string setId)
    {
        EnsureHiddenLevelProgress(setId);
    }
    
    public PlayerGameState GetGameState()
    {
        return RootState.game;
    }
    
    public PlayerLevelState GetLevelState(LevelId levelId)
    {
        return RootState.GetLevel(levelId);
    }
    
    public PlayerGateState GetGateState(LevelId levelId)
    {
        return RootState.GetGate(levelId);
    }
    
    public int GetStayLevel()
    {
        return RootState.game.stayLevel;
    }
    
    /// <summary>
    /// True whenever a non-empty cube level set exists, however many of its levels are already
    /// cleared.
    /// </summary>
    public bool IsCubeLevelPlayable()
    {
        var gameState = RootState.game;
        if (gameState.cubeLevels == null)
        {
            return false;
        }
        if (gameState.cubeLevels.Length <= 0)
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Compares only the two lengths. ApplyCubeLevelResult adds an index only when it is in the
    /// current set and not yet cleared, so equal lengths mean every cube level is cleared.
    /// </summary>
    public bool IsCubeLevelClaimable()
    {
        var cubeLevels = RootState.game.cubeLevels;
        if (cubeLevels == null)
        {
            return false;
        }
        if (cubeLevels.Length <= 0)
        {
            return false;
        }
        
        var clearedCubeLevels = RootState.game.clearedCubeLevels;
        return cubeLevels.Length == clearedCubeLevels.Length;
    }
    
    /// <summary>
    /// True only when a next generation time exists, lies after the start time, and has already
    /// passed. ClaimCubeLevels sets a next time without touching the start time, which keeps that
    /// ordering.
    /// </summary>
    public bool IsCubeLevelShouldBeUpdated()
    {
        var gameState = RootState.game;
        
        var nextGenTime = gameState.cubeLevelNextGenTime;
        if (!nextGenTime.HasValue)
        {
            return false;
        }
        
        var startTime = gameState.cubeLevelStartTime.Value;
        if (startTime >= nextGenTime.Value)
        {
            return false;
        }
        
        // Holds the seconds remaining until the next generation time, which goes negative once it
        // has passed. Example: next generation at 11:00 and now 11:05 gives -300, so generation is
        // ready.
        var elapsed = (float)(nextGenTime.Value - PlayerStateManager.UtcNow).TotalSeconds;
        var isGenReady = elapsed < 0.0f;
        return isGenReady;
    }
    
    /// <summary>
    /// Every normal level counts as cleared once the last playable level is completed.
    /// </summary>
    public bool IsAllNormalLevelsCleared()
    {
        return IsCompleted(LevelId.WorldLevel(worldDataManager_.GetLastPlayableLevel()));
    }
    
    public bool IsPlayableCubeLevel(LevelId levelId)
    {
        if (!levelId.IsWorldLevel)
        {
            return false;
        }
        return IsCubeLevel(levelId) && !IsClearedCubeLevel(levelId);
    }
    
    public bool IsCubeLevel(LevelId levelId)
    {
        if (!levelId.IsWorldLevel)
        {
            return false;
        }
        return RootState.game.cubeLevels.IndexOf(levelId.level) >= 0;
    }
    
    public bool IsClearedCubeLevel(LevelId levelId)
    {
        if (!levelId.IsWorldLevel)
        {
            return false;
        }
        return RootState.game.clearedCubeLevels.IndexOf(levelId.level) >= 0;
    }
    
    /// <summary>
    /// Needs the maximum star count, and on levels with a challenge also at least three trophies. A
    /// level without a challenge is perfect with stars alone.
    /// </summary>
    public bool IsPerfectlyCleared(LevelId levelId)
    {
        if (!IsStarCleared(levelId))
        {
            return false;
        }
        
        var playerLevelState = GetLevelState(levelId);
        if (HasChallenge(levelId))
        {
            return playerLevelState.GetTrophyCount() >= 3;
        }
        return true;
    }
    
    public bool IsStarCleared(LevelId levelId)
    {
        var playerLevelState = GetLevelState(levelId);
        if (!playerLevelState.IsCompleted)
        {
            return false;
        }
        if (playerLevelState.collectedStars < PlayerLevelState.MAX_STAR_COUNT)
        {
            return false;
        }
        return true;
    }
    
    public bool HasChallenge(LevelId levelId)
    {
        return playRuleProvider_.PlayRule.HasChallenge(levelId);
    }
    
    public bool IsOpenOrCompleted(LevelId levelId)
    {
        var playerLevelState = GetLevelState(levelId);
        return playerLevelState.IsOpenOrCompleted;
    }
    
    public bool IsCompleted(LevelId levelId)
    {
        var playerLevelState = GetLevelState(levelId);
        return playerLevelState.progress == LevelProgress.COMPLETED;
    }
    
    /// <summary>
    /// The stay level can move past the last playable level, because clearing the final level still
    /// advances it, so it is clamped here. Example: last playable 100 and stay level 101 give the
    /// world of level 100.
    /// </summary>
    public int GetLastUnlockedWorld()
    {
        var lastPlayableLevel = worldDataManager_.GetLastPlayableLevel();
        var stayLevel = GetStayLevel();
        if (stayLevel >= lastPlayableLevel)
        {
            return worldDataManager_.GetLevelData(LevelId.WorldLevel(lastPlayableLevel)).world;
        }
        return worldDataManager_.GetLevelData(LevelId.WorldLevel(stayLevel)).world;
    }
    
    /// <summary>
    /// A world counts as unlocked once its first level is opened or completed. An unknown world
    /// number returns false.
    /// </summary>
    public bool IsUnlockedWorld(int world)
    {
        var worldData = worldDataManager_.GetWorldData(world);
        if (worldData == null)
        {
            return false;
        }
        
        return IsOpenOrCompleted(LevelId.WorldLevel(worldData.FirstLevel));
    }
    
    /// <summary>
    /// True only when the stay level has gate data and that gate's lockers are not yet all open.
    /// </summary>
    public bool IsStayInGate()
    {
        var stayLevel = GetStayLevel();
        var stayLevelId = LevelId.WorldLevel(stayLevel);
        
        var gateData = worldDataManager_.GetGateData(stayLevelId);
        if (gateData == null)
        {
            return false;
        }
        
        var gateState = GetGateState(stayLevelId);
        if (gateState.IsUnlocked)
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Always turns the tutorial flag on, then opens level 1 and moves the stay level to 1 unless
    /// it is already higher.
    /// </summary>
    public void EnsureDefaultProgress()
    {
        var gameState = RootState.game;
        gameState.playingTutorial = true;
        gameState.MarkDirty();
        
        EnsureLevel1Open();
        EnsureStayLevelAt1();
    }
    
    public void EnsureAllHiddenLevelProgress()
    {
        var provider = DataManager.GetProvider<MascotDataProvider>();
        var allSetNames = provider.GetSetIds();
        for (var i = 0; i < allSetNames.Count; i++)
        {
            var setId = allSetNames[i];
            EnsureHiddenLevelProgress(setId);
        }
    }
    
    /// <summary>
    /// Opens hidden level 1 of the set only when the set is completed and that level is still
    /// CLOSED. Opened or completed levels are left alone, so calling this again is harmless.
    /// </summary>
    public void EnsureHiddenLevelProgress(string setId)
    {
        var mascotSetState = RootState.GetMascotSet(setId);
        if (!mascotSetState.isCompleted)
        {
            return;
        }
        
        var levelState = RootState.GetLevel(LevelId.HiddenLevel(setId, 1));
        if (levelState.progress != LevelProgress.CLOSED)
        {
            return;
        }
        levelState.progress = LevelProgress.OPENED;
        levelState.MarkDirty();
    }
    
    private void EnsureLevel1Open()
    {
        var levelState = GetLevelState(LevelId.WorldLevel(1));
        if (levelState.progress != LevelProgress.CLOSED)
        {
            return;
        }
        
        levelState.progress = LevelProgress.OPENED;
        levelState.MarkDirty();
    }
    
    private void EnsureStayLevelAt1()
    {
        var gameState = RootState.game;
        // A stay level above 1 is kept. Zero or a negative value is raised to 1.
        if (gameState.stayLevel > 1)
        {
            return;
        }
        
        gameState.stayLevel = 1;
        gameState.MarkDirty();
    }
    
    /// <summary>
    /// Adds the stars of every regular level and every extra level.
    /// </summary>
    public int ComputeAllStarCount()
    {
        var sum = 0;
        foreach (var pair in RootState.levels)
        {
            sum += pair.Value.collectedStars;
        }
        
        foreach (var pair in RootState.extraLevels)
        {
            sum += pair.Value.collectedStars;
        }
        return sum;
    }
    
    /// <summary>
    /// Regular levels add trophies only when the play rule gives them a challenge. Extra levels add
    /// theirs without that check.
    /// </summary>
    public int ComputeAllTrophyCount()
    {
        var playRule = playRuleProvider_.PlayRule;
        
        var sum = 0;
        foreach (var pair in RootState.levels)
        {
            var level = pair.Key;
            var state = pair.Value;
            if (!playRule.HasChallenge(level))
            {
                continue;
            }
            sum += state.GetTrophyCount();
        }
        
        foreach (var pair in RootState.extraLevels)
        {
            var state = pair.Value;
            sum += state.GetTrophyCount();
        }
        return sum;
    }
    
    /// <summary>
    /// Completes world levels 1 to lastLevel in order through the normal CompleteLevel path, so
    /// rewards, records and level opening all happen as in play. Example: allStar false and
    /// allTrophy false give 1 star, score 100 and no challenges.
    /// </summary>
    public void __ClearLevels(int lastLevel, bool allStar, bool allTrophy)
    {
        var stars = allStar ? PlayerLevelState.MAX_STAR_COUNT : 1;
        var score = allStar ? 999 : 100;
        var challenges = allTrophy ? LevelChallengeState.ALL : 0;
        
        for (var i = 1; i <= lastLevel; i++)
        {
            var result = new PlayerGameResult
            {
                levelId = LevelId.WorldLevel(i),
                stars = stars,
                score = score,
                time = 10.0f,
                challengeStates = challenges,
            };
            CompleteLevel(result);
        }
    }
    
    /// <summary>
    /// Copies the game's result fields into a PlayerGameResult and runs the shared completion path.
    /// </summary>
    public CompleteLevelResult CompleteLevel(LevelId levelId, GameResultData result)
    {
        var record = new PlayerGameResult
        {
            levelId = levelId,
            stars = result.stars,
            score = result.overallScore,
            time = result.totalTime,
            cube = result.collectedCubes,
            challengeStates = result.curTrophies,
        };
        return CompleteLevel(record);
    }
    
    /// <summary>
    /// IncreaseCubeIfFirstClear must run before ApplyResultAndStepToNextLevel. It decides the
    /// first-clear bonus by checking whether the level is already COMPLETED, and the apply step
    /// sets exactly that. UpdateCubeLevels runs last so it sees any stay level raised by this
    /// clear.
    /// </summary>
    public CompleteLevelResult CompleteLevel(PlayerGameResult result)
    {
        var outResult = new CompleteLevelResult();
        
        UpdateSocialScore(
            levelId: result.levelId,
            score: result.score);
        
        IncreaseCubeIfFirstClear(result.levelId, ref outResult);
        ApplyResultAndStepToNextLevel(
            levelId: result.levelId,
            stars: result.stars,
            score: result.score,
            time: result.time,
            challengeStates: result.challengeStates);
        ApplyCubeLevelResult(
            levelId: result.levelId,
            cube: result.cube,
            outResult: ref outResult);
        UpdateCubeLevels();
        return outResult;
    }
    
    /// <summary>
    /// Reports the score only when the gaming bridge is authorized and the level is not CLOSED. The
    /// identifier comes from the level's resource identifier.
    /// </summary>
    private void UpdateSocialScore(LevelId levelId, int score)
    {
        if (!gamingBridge_.IsAuthorized())
        {
            return;
        }
        
        var levelState = GetLevelState(levelId);
        if (levelState.progress == LevelProgress.CLOSED)
        {
            return;
        }
        
        var gamingId = levelId.ToResourceIdentifier();
        gamingBridge_.UpdateProgressAndScore(gamingId, score).Run();
    }
    
    // 스테이지를 시작할 때 필요한 각종 정보를 획득.
    public LevelParameters StartLevel(LevelId levelId, StartLevelOptions levelOptions)
    {
        // Updating the lockers first lets a gate whose time has run out open its level before the
        // playability check below.
        UpdateGateLockers();
        
        // 게임 시작 가능여부는 실제 게임 시작 직전에 결정!!
        if (!IsPlayable(levelId))
        {
            throw StateOperationException.Create(StateOperationError.LEVEL_CLOSED);
        }

        ConsumeHeartIfPossible(levelId);
        IncreasePlayCount(levelId);

        // Fills the reused maps_ list with this level's map files. The URI list built from it is
        // copied by ToArray further down, so later calls cannot change the returned array.
        worldDataManager_.SelectMapFiles(levelId, maps_);

        var result = new LevelParameters();
        var levelIndex = levelId.level;
        // World level 1 forces the mascot "max" and puts the "Intro" special map in front of the
        // regular maps.
        var suppressFriendlyWarning = levelId.IsWorldLevel && levelIndex == 1;
        GenerateMapPackageUris(maps_, cachedUris_);
        if (suppressFriendlyWarning)
        {
            result.customMascotId = "max";
            cachedUris_.Insert(0, MapPackageUri.CreateForSpecialMap("Intro"));
        }
        
        if (levelId.IsHiddenLevel)
        {
            var categoryName = levelId.category;
            // Hidden levels are numbered from 1, so level N takes the mascot at position N-1 of
            // its set.
            var itemIndex = levelId.level - 1;
            var mascotId = mascotProvider_.GetMascotSet(categoryName).GetValue(itemIndex, null);
            result.customMascotId = mascotId;
        }

        var levelData = worldDataManager_.GetLevelData(levelId);
        
        result.levelId = levelId;
        result.world = levelData.world;
        result.mode = levelData.mode;
        // Example: with last_tutorial_level 5, world level 3 is a tutorial only while the tutorial
        // flag is still set.
        result.isTutorial = 
            levelId.IsWorldLevel &&
            levelIndex <= playRuleProvider_.PlayRule.last_tutorial_level &&
            IsPlayingTutorial;
        
        result.mapPkgUris = cachedUris_.ToArray();
        result.isHardMode = (levelOptions & StartLevelOptions.HARD_MODE) != StartLevelOptions.NONE;
        result.playCubeLevel = (levelOptions & StartLevelOptions.CUBE_LEVEL) != StartLevelOptions.NONE;
        // Read before the level is completed, so this shows whether an earlier run already cleared
        // it.
        result.hasCompletedBefore = IsCompleted(levelId);
        return result;
    }
    
    /// <summary>
    /// Counts as a new play and spends a heart, while RetryLevel counts the play without spending
    /// one.
    /// </summary>
    public void RestartLevel(LevelId levelId)
    {
        if (!IsPlayable(levelId))
        {
            throw StateOperationException.Create(StateOperationError.LEVEL_CLOSED);
        }
        
        ConsumeHeartIfPossible(levelId);
        IncreasePlayCount(levelId);
    }
    
    public void RetryLevel(LevelId levelId)
    {
        if (!IsPlayable(levelId))
        {
            throw StateOperationException.Create(StateOperationError.LEVEL_CLOSED);
        }
        
        IncreasePlayCount(levelId);
    }
    
    /// <summary>
    /// No heart is spent when the heart feature is off or the tutorial is running. ConsumeHeart
    /// also skips premium and free-hour players.
    /// </summary>
    private void ConsumeHeartIfPossible(LevelId levelId)
    {
        var gameState = RootState.game;
        var isHeartEnabled = GameConfig.Default.features.heart;
        if (!isHeartEnabled || gameState.playingTutorial)
        {
            return;
        }
        
        heartService_.ConsumeHeart(1);
    }
    
    private void IncreasePlayCount(LevelId levelId)
    {
        var levelState = GetLevelState(levelId);
        ++levelState.playCount;
        levelState.MarkDirty();
    }
    
    /// <summary>
    /// The gate must be OPENED. Time-based lockers are applied first, so the jewel opens the next
    /// locker still closed after them. UpdateGateLockers works on the stay level's gate, not on the
    /// gate of levelId.
    /// </summary>
    public void UnlockLockerByJewel(LevelId levelId)
    {
        var gateState = GetGateState(levelId);
        if (gateState == null || gateState.progress != GateProgress.OPENED)
        {
            throw StateOperationException.Create(StateOperationError.GATE_CLOSED);
        }
        
        UpdateGateLockers();
        UnlockGateLocker(gateState, GateLockerProgress.JEWEL);
    }
    
    /// <summary>
    /// Restarts the gate timer from now with a new per-locker interval. Gates that are missing or
    /// not OPENED are ignored without an error.
    /// </summary>
    public void SetGateUnlockTime(LevelId levelId, int seconds)
    {
        var stateData = GetGateState(levelId);
        if (stateData == null || stateData.progress != GateProgress.OPENED)
        {
            return;
        }
        
        stateData.lastOpenTimeUtc = DateTime.UtcNow;
        stateData.unlockTime = seconds;
        stateData.MarkDirty();
    }
    
    public void UnlockLockerBySocial(LevelId levelId, string friendId)
    {
        var gateState = GetGateState(levelId);
        if (gateState == null || gateState.progress != GateProgress.OPENED)
        {
            throw StateOperationException.Create(StateOperationError.GATE_CLOSED);
        }
        
        UpdateGateLockers();
        UnlockGateLocker(gateState, GateLockerProgress.SOCIAL, friendId);
    }
    
    /// <summary>
    /// Pays clear_bonus_cube, or hidden_level_clear_bonus_cube for hidden levels. It pays nothing
    /// during the tutorial or when the level was already completed, and adds the amount to
    /// outResult.bonusCube.
    /// </summary>
    private void IncreaseCubeIfFirstClear(LevelId levelId, ref CompleteLevelResult outResult)
    {
        var gameState = RootState.game;
        var playRule = playRuleProvider_.PlayRule;

        if (gameState.playingTutorial)
        {
            return;
        }
      
        // 깬 경험이 있을 경우 보상 없음
        var playerLevelState = GetLevelState(levelId);
        var hasClearedBefore = playerLevelState.progress == LevelProgress.COMPLETED;
        
        if (!hasClearedBefore)
        {
            var cubeAmount = playRule.clear_bonus_cube;
            if (levelId.IsHiddenLevel)
            {
                cubeAmount = playRule.hidden_level_clear_bonus_cube;
            }
            
            inventoryService_.IncreaseCube(cubeAmount);
            outResult.bonusCube += cubeAmount;
        }
    }
    
    /// <summary>
    /// A CLOSED level is ignored entirely: no scores, no completion and no next level.
    /// </summary>
    private void ApplyResultAndStepToNextLevel(LevelId levelId, int stars, int score, float time, LevelChallengeState challengeStates)
    {
        var playerLevelState = GetLevelState(levelId);
        if (playerLevelState.progress == LevelProgress.CLOSED)
        {
            return;
        }
        
        var levelData = worldDataManager_.GetLevelData(levelId);
        ApplyTrophyAndScores(
            levelId: levelId,
            stars: stars,
            score: score,
            time: time,
            challengeStates: challengeStates);
        
        playerLevelState.progress = LevelProgress.COMPLETED;
        playerLevelState.MarkDirty();
        
        recordService_.RunRecordFunc("clearedLevels", 1.0f);
        
        if (levelData.mode == PlayMode.BOSS_MODE)
        {
            recordService_.RunRecordFunc("defeatedBoss", 1.0f);
        }

        // The next level keeps the same kind and category, with its number one higher.
        var nextLevel = levelId.level + 1;
        var nextLevelId = LevelId.Create(levelId.kind, levelId.category, nextLevel);
        
        if (levelId.IsWorldLevel)
        {
            var playRule = playRuleProvider_.PlayRule;
            var gameState = RootState.game;
            // The stay level only moves forward. Example: with stay level 7, clearing level 7 sets
            // it to 8, while replaying level 3 leaves it at 8.
            if (nextLevel > gameState.stayLevel)
            {
                var lastTutorialLevel = playRule.last_tutorial_level;
                if (nextLevel > lastTutorialLevel)
                {
                    gameState.playingTutorial = false;
                }
                
                gameState.stayLevel = nextLevel;
                gameState.MarkDirty();
            }
            
            // When no level data exists after this one, nothing more is opened, but the stay level
            // has already advanced past the end.
            if (worldDataManager_.GetLevelData(nextLevelId) == null)
            {
                return;
            }
            
            // A level behind a gate is not opened here. OpenGate starts its locker timer, and the
            // level opens when the last locker opens in UnlockGateLocker.
            if (worldDataManager_.GetGateData(nextLevelId) != null)
            {
                OpenGate(nextLevelId);
            }
            else
            {
                OpenLevel(nextLevelId);
            }
        }
        else if (levelId.IsHiddenLevel)
        {
            // The set's cleared flag is updated before the next hidden level in the same category
            // is opened.
            UpdateMascotSetClearedState(levelId);
            OpenLevel(nextLevelId);
        }
    }
    
    private void UpdateMascotSetClearedState(LevelId levelId)
    {
        if (!levelId.IsHiddenLevel)
        {
            return;
        }
        
        // The set is marked all cleared once the cleared level number reaches the category's extra
        // level count. Example: with 5 extra levels, clearing level 5 marks it, and clearing level
        // 4 does not.
        var extraLevelCount = worldDataManager_.GetExtraLevelCount(levelId.category);
        if (levelId.level < extraLevelCount)
        {
            return;
        }
        
        // 모든 레벨을 플레이했음. 이 마스코트 세트는 재플레이 불가.
        var categoryName = levelId.category;
        var mascotSetState = RootState.GetMascotSet(categoryName);
        mascotSetState.allCleared = true;
        mascotSetState.MarkDirty();
    }
    
    /// <summary>
    /// Stars and best score are only ever raised. Challenge states are merged only on challenge
    /// levels. Both records receive every run's score and time, tagged with the level's identifier.
    /// </summary>
    private void ApplyTrophyAndScores(LevelId levelId, int stars, int score, float time, LevelChallengeState challengeStates)
    {
        var state = GetLevelState(levelId);
        var curStars = state.collectedStars;
        var curBestScore = state.bestScore;
        
        if (stars > curStars)
        {
            state.collectedStars = stars;
        }
        
        if (score > curBestScore)
        {
            state.bestScore = score;
        }
        
        var hasChallenge = HasChallenge(levelId);
        if (hasChallenge)
        {
            state.UpdateChallengeStates(challengeStates);
            state.MarkDirty();
        }
        
        recordService_.RunRecordFunc("bestScore", value: score, tag: levelId.ToResourceIdentifier());
        recordService_.RunRecordFunc("fastestLevelClear", value: time, tag: levelId.ToResourceIdentifier());
    }
    
    /// <summary>
    /// Pays the run's collected cubes only for world levels in the current cube set that are not
    /// yet cleared. Example: the set holds 4, 9 and 12, and clearing level 9 with 3 cubes pays 3
    /// and adds 9 to the cleared list.
    /// </summary>
    private void ApplyCubeLevelResult(LevelId levelId, int cube, ref CompleteLevelResult outResult)
    {
        if (!levelId.IsWorldLevel)
        {
            return;
        }
        var levelIndex = levelId.level;
        var gameState = RootState.game;
        
        var isCubeLevel = gameState.cubeLevels.IndexOf(levelIndex) >= 0;
        var wasClearedBefore = gameState.clearedCubeLevels.IndexOf(levelIndex) >= 0;
        if (!isCubeLevel || wasClearedBefore)
        {
            return;
        }

        var cubeCount = cube;
        recordService_.RunRecordFunc("clearedCubeLevels", 1.0f);
        
        inventoryService_.IncreaseCube(cubeCount);
        outResult.bonusCube += cubeCount;
        
        gameState.AddClearedCubeLevel(levelIndex);
        gameState.MarkDirty();
        return;
    }
    
    /// <summary>
    /// The playAnyLevel config switch makes every level playable, closed ones included.
    /// </summary>
    private bool IsPlayable(LevelId levelId)
    {
        if (GameConfig.Default.playAnyLevel)
        {
            return true;
        }
        
        var playerLevelState = GetLevelState(levelId);
        return playerLevelState.progress != LevelProgress.CLOSED;
    }
    
    /// <summary>
    /// Works only on a CLOSED gate. It copies the per-locker unlock time from the gate data and
    /// starts the timer at the current time.
    /// </summary>
    public void OpenGate(LevelId levelId)
    {
        var gateState = GetGateState(levelId);
        if (gateState.progress != GateProgress.CLOSED)
        {
            return;
        }
        
        var gateData = worldDataManager_.GetGateData(levelId);
        gateState.progress = GateProgress.OPENED;
        gateState.unlockTime = gateData.unlockTime;
        gateState.lastOpenTimeUtc = PlayerStateManager.UtcNow;
        gateState.MarkDirty();
    }
    
    public void OpenLevel(LevelId levelId)
    {
        var playerLevelState = GetLevelState(levelId);
        if (playerLevelState.progress != LevelProgress.CLOSED)
        {
            return;
        }
        
        playerLevelState.progress = LevelProgress.OPENED;
        playerLevelState.MarkDirty();
    }
    
    /// <summary>
    /// 게이트 잠금을 모두 따고 나가는데 필요한 시간을 체크.
    /// <p>지정된 시간이 되면 자물쇠를 서버에서 열어준 후, 다시 이 메소드를 동기화 맞춤용으로 호출.</p> 
    /// </summary>
    public void UpdateGateLockers()
    {
        // Only the gate at the current stay level is advanced. Gates that are not OPENED are
        // skipped.
        var stayLevel = RootState.game.stayLevel;
        var state = GetGateState(LevelId.WorldLevel(stayLevel));
        
        if (state.progress != GateProgress.OPENED)
        {
            return;
        }
        
        var elapsed = (int)(DateTime.UtcNow - state.lastOpenTimeUtc).TotalSeconds;
        
        var closedLockerCount = Mathf.Max(PlayerGateState.LOCKER_COUNT - state.OpenLockerCount, 0);
        var unlockSec = state.unlockTime;
        // Example: with unlockTime 3600, 7300 elapsed seconds and 3 closed lockers, floor(7300 /
        // 3600) = 2 lockers open now. The count is capped at the number of lockers still closed.
        var consumedLockerCount = Mathf.Min(Mathf.FloorToInt(elapsed / (float)unlockSec), closedLockerCount);
        if (consumedLockerCount <= 0)
        {
            return;
        }
        
        for (var i = 0; i < consumedLockerCount; i++)
        {
            UnlockGateLocker(state, GateLockerProgress.TIME);
        }
    }
    
    /// <summary>
    /// Lockers open in slot order, starting at the current open count, and nothing happens once all
    /// slots are open. Adding one interval to lastOpenTimeUtc carries leftover time toward the next
    /// locker. Example: opened at 10:00 with 60 minutes, a time unlock at 11:30 moves it to 11:00,
    /// so 30 minutes are already credited.
    /// </summary>
    private void UnlockGateLocker(PlayerGateState state, GateLockerProgress progress, string friendId = null)
    {
        var lockerIndex = state.OpenLockerCount;
        if (lockerIndex >= PlayerGateState.LOCKER_COUNT)
        {
            return;
        }
        
        state.SetLockerProgress(lockerIndex, progress);
        state.SetLockerFriendId(lockerIndex, friendId);
        state.lastOpenTimeUtc = state.lastOpenTimeUtc.AddSeconds(state.unlockTime);
        
        // Clamped to now so that an early jewel or social unlock restarts the timer from now
        // instead of leaving it in the future. Example: a jewel unlock at 10:20 would give 11:00,
        // which becomes 10:20.
        if (state.lastOpenTimeUtc > PlayerStateManager.UtcNow)
        {
            state.lastOpenTimeUtc = PlayerStateManager.UtcNow;
        }
        
        // 3개를 다 열었으면, 역에 진입하는 문에 문고리를 해금.
        if (state.IsAllLockersOpen)
        {
            state.progress = GateProgress.UNLOCKED;
            OpenLevel(LevelId.WorldLevel(state.level));
        }
        
        state.MarkDirty();
    }

    /// <summary>
    /// Does nothing below the configured start level and generates the first set when none has ever
    /// existed. A fully cleared set waits to be claimed. After claiming, the empty set falls
    /// through to the time check below.
    /// </summary>
    public void UpdateCubeLevels()
    {
        var cubeLevelConfig = playRuleProvider_.PlayRule.cube_level;
        var gameState = RootState.game;
        var stayLevel = gameState.stayLevel;
        if (stayLevel < cubeLevelConfig.start_level)
        {
            return;
        }

        var hasNoLevelYet = 
            !gameState.cubeLevelStartTime.HasValue && 
            !gameState.cubeLevelNextGenTime.HasValue;
        if (hasNoLevelYet)
        {
            MakeNewCubeLevels();
            return;
        }
        
        var cubeLevels = gameState.cubeLevels;
        var clearedCubeLevels = gameState.clearedCubeLevels;
        if (cubeLevels.Length > 0 && clearedCubeLevels.ContainsAll(cubeLevels))
        {
            // 큐브 레벨을 모두 정리함. 다음 갱신 시간 전까지는 갱신 시도하지 않음.
            return;
        }
        
        // 다음 갱신 시간 안에 생성되어 있던 큐브 레벨을 통해 스테이지에 들어온 경우.
        var startTime = gameState.cubeLevelStartTime;
        var genTime = gameState.cubeLevelNextGenTime;
        var now = PlayerStateManager.UtcNow;
        // Example: interval 60 minutes, generation time 12:00 and now 14:30 give two whole cycles,
        // so the new start is 14:00 and the next generation is at 15:00.
        if (genTime.HasValue && genTime.Value <= now && genTime.Value > startTime.Value)
        {
            // 경과한 시간만큼 순간이동해서 갱신시도
            var newStartTime = ComputeNextStartTime_utc(genTime.Value, now, cubeLevelConfig.gen_interval_mins);
            MakeNewCubeLevels(startTime: newStartTime);
        }
    }
    
    /// <summary>
    /// Candidates are levels 1 to stayLevel-1, minus the excluded ones. When none remain, the state
    /// stays unchanged and generation is tried again on a later call. Without startTime, the
    /// current time is the start.
    /// </summary>
    private void MakeNewCubeLevels(DateTime? startTime = null)
    {
        var cubeLevelConfig = playRuleProvider_.PlayRule.cube_level;
        var gameState = RootState.game;
        var stayLevel = gameState.stayLevel;
        var cubeLevelCount = cubeLevelConfig.pick_count;
        var cubeLevelExcludeLevels = cubeLevelConfig.exclude_levels;
        
        var cubeLevels = PickCubeLevels(cubeLevelCount, 1, stayLevel - 1, cubeLevelExcludeLevels);
        if (cubeLevels == null || cubeLevels.Length <= 0)
        {
            // 큐브 스테이지가 없으니 넘어감.
            return;
        }
        
        var curTime = startTime ?? PlayerStateManager.UtcNow;
        gameState.cubeLevels = cubeLevels;
        // A new set always starts with an empty cleared list, so the lengths compared in
        // IsCubeLevelClaimable start from zero.
        gameState.clearedCubeLevels = new int[0];
        gameState.cubeLevelStartTime = curTime;
        
        var nextTime = curTime.AddMinutes(cubeLevelConfig.gen_interval_mins).ToUniversalTime();
        gameState.cubeLevelNextGenTime = nextTime;
        gameState.MarkDirty();
    }
    
    /// <summary>
    /// Collects the levels from start to end that are not excluded, shuffles them, keeps the first
    /// pickCount and returns them sorted ascending. Example: range 1–10, excluded {1, 5} and
    /// pickCount 3 give three random picks from eight. An end below start gives an empty array.
    /// </summary>
    private int[] PickCubeLevels(int pickCount, int start, int end, int[] excludeLevels)
    {
        pickTemp_.Clear();
        for (var i = start; i <= end; i++)
        {
            if (excludeLevels.IndexOf(i) >= 0)
            {
                continue;
            }
            pickTemp_.Add(i);
        }
        
        pickTemp_.Shuffle();
        var realPickCount = Mathf.Min(pickCount, pickTemp_.Count);
        
        var outList = new int[realPickCount];
        for (var i = 0; i < outList.Length; i++)
        {
            outList[i] = pickTemp_[i];
        }
        
        Array.Sort(outList);
        return outList;
    }

    /// <summary>
    /// Rounds the elapsed time down to whole intervals after genTime. interval_min must be
    /// positive, since zero makes the integer division throw.
    /// </summary>
    private DateTime ComputeNextStartTime_utc(DateTime genTime, DateTime now, int interval_min)
    {
        var elapsedMinutes = (int)(now - genTime).TotalMinutes;
        var elapsedCycle = elapsedMinutes / interval_min;
        
        var result = genTime.AddMinutes(elapsedCycle * interval_min);
        return result.ToUniversalTime();
    }
    
    /// <summary>
    /// Returns 0 unless the set is non-empty and fully cleared. Otherwise it pays cube_reward,
    /// empties both lists and schedules the next generation after short_gen_interval_mins. The
    /// start time is kept, so the check in UpdateCubeLevels that the generation time is later than
    /// the start time still passes.
    /// </summary>
    public int ClaimCubeLevels()
    {
        var gameState = RootState.game;
        var cubeLevels = gameState.cubeLevels;
        var clearedCubeLevels = gameState.clearedCubeLevels;
        
        if (cubeLevels.Length <= 0)
        {
            return 0;
        }
        
        var hasCleared = clearedCubeLevels.ContainsAll(cubeLevels);
        if (!hasCleared)
        {
            return 0;
        }
        
        var cubeLevelConfig = playRuleProvider_.PlayRule.cube_level;
        var cubeReward = cubeLevelConfig.cube_reward;
        inventoryService_.IncreaseCube(cubeReward);
        
        gameState.cubeLevels = new int[0];
        gameState.clearedCubeLevels = new int[0];
        gameState.cubeLevelNextGenTime = PlayerStateManager.UtcNow.AddMinutes(cubeLevelConfig.short_gen_interval_mins).ToUniversalTime();
        gameState.MarkDirty();
        return cubeReward;
    }
    
    /// <summary>
    /// Clears the output first, so it holds exactly one default URI per map and in the same order.
    /// </summary>
    private void GenerateMapPackageUris(List<string> maps, List<MapPackageUri> outUris)
    {
        outUris.Clear();
        for (var i = 0; i < maps.Count; i++)
        {
            outUris.Add(MapPackageUri.CreateDefault(maps[i]));
        }
    }
    
    /// <summary>
    /// Flags values are combined with bitwise OR. StartLevel tests each bit separately.
    /// </summary>
    [Flags]
    public enum StartLevelOptions
    {
        NONE = 0,
        CUBE_LEVEL = 1 << 0,
        HARD_MODE = 1 << 1,
    }
    
    private WorldDataManager worldDataManager_;
    private PlayRuleDataProvider playRuleProvider_;
    
    private MascotDataProvider mascotProvider_;
    private PlayerHeartService heartService_;
    private PlayerRecordService recordService_;
    private PlayerInventoryService inventoryService_;
    private IGamingBridge gamingBridge_;
    private PremiumChecker premiumChecker_;
    
    /// <summary>
    /// Scratch lists reused by every call. Their contents are valid only until the next StartLevel
    /// or PickCubeLevels call.
    /// </summary>
    private readonly List<string> maps_ = new List<string>();
    private readonly List<MapPackageUri> cachedUris_ = new List<MapPackageUri>(5);
    private readonly List<int> pickTemp_ = new List<int>();
}
