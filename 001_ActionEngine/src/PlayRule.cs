/// <summary>
/// Holds play-rule settings as Record subclasses whose field initialisers act as defaults until
/// PlayRuleDataProvider calls LoadOverwrite on them. ScoreConfig.ComputeStars checks the thresholds
/// from highest to lowest, so with the defaults a percent of 0.6 gives 2 stars and 0.1 gives 0.
/// PlayRule.HasChallenge treats every non-world level as having a challenge. A world level has one
/// unless its number is listed in challenge_mode.exclude_levels, which is empty by default.
/// </summary>
public sealed class CubeLevelConfig: Record
{
	public int start_level = 16;
	public int gen_interval_mins = 1440;
	public int short_gen_interval_mins = 100;
	public int cube_reward = 150;
	public int pick_count = 5;
	public int[] exclude_levels = new int[0];
}


public sealed class ScoreConfig : Record
{
	public float first_star = 0.2f;
	public float second_star = 0.5f;
	public float third_star = 0.8f;


	public int ComputeStars(float percent)
	{
		if (percent >= third_star)
			return 3;

		if (percent >= second_star)
			return 2;

		if (percent >= first_star)
			return 1;

		return 0;
	}
}


public sealed class ChallengeModeConfig: Record
{
	public int[] exclude_levels = new int[0];
}


public sealed class PlayRule : Record
{
	public int free_heart_max_level = 15;
	public int clear_bonus_cube = 10;
	public int hidden_level_clear_bonus_cube = 20;
	public int special_level_clear_bonus_jewel = 5;
	public int last_tutorial_level = 3;
	public int max_retries = 3;
	public int game_fullscreen_ad_timer_sec = 120;
	public int ad_reward_cube = 30;
	public int ad_count_for_premium_upgrade_promotion = 5;
	public int first_hard_mode_level = 7;
	public readonly CubeLevelConfig cube_level = new CubeLevelConfig();
	public readonly ScoreConfig score_config = new ScoreConfig();
	public readonly ChallengeModeConfig challenge_mode = new ChallengeModeConfig();


	public bool HasChallenge(LevelId levelId)
	{
		if (!levelId.IsWorldLevel)
			return true;

		return HasChallenge(levelId.level);
	}


	public bool HasChallenge(int worldLevel)
	{
		return challenge_mode.exclude_levels.IndexOf(worldLevel) < 0;
	}
}
