using ActionEngine;
using Backpack;

/// <summary>
/// The trophy challenge of a level: each phase is won by collecting every cookie of its map
/// without going over its rotation limit. Levels that the play rule excludes have none, and hint
/// play disables it.
/// </summary>
public sealed class ChallengeRuleManager
{
    public sealed class Rule
    {
        readonly ICookieScoreManager cookies_;
        readonly RotationPhaseActionCounter rotations_;

        public Rule(ICookieScoreManager cookies, RotationPhaseActionCounter rotations)
        {
            cookies_ = cookies;
            rotations_ = rotations;
        }

        public bool IsSuccess
        {
            get { return cookies_.CurrentScore >= cookies_.TotalScore && rotations_.Count <= rotations_.Limit; }
        }
    }

    GameScene gameContext_;

    public bool HasChallenge { get; private set; }

    /// <summary>
    /// The rule of the active phase, or null when the level has no challenge.
    /// </summary>
    public Rule CurrentRule
    {
        get
        {
            if (!HasChallenge)
            {
                return null;
            }
            return new Rule(gameContext_.ActiveMap.CookieFlatObjectManager, gameContext_.FindOrCreateActionCounter<RotationPhaseActionCounter>());
        }
    }

    public void Initialize(GameScene gameContext)
    {
        gameContext_ = gameContext;
        var playRule = Locator.Resolve<DataManager>().GetProvider<PlayRuleDataProvider>().PlayRule;
        HasChallenge = playRule.HasChallenge(gameContext.LevelParameters.levelId);
    }

    public void DisableChallenge()
    {
        HasChallenge = false;
    }
}
