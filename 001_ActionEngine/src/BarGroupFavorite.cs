/// <summary>
/// Named bar-group presets: NONE is null, and SHOW_ALL lists five string keys.
/// </summary>
public static class BarGroupFavorite
{
	public static readonly string[] NONE = null;

	public static readonly string[] SHOW_ALL = new string[]
	{
		"profile_box_default",
		"jewel_bar_option_default",
		"heart_bar_option_default",
		"cube_bar_option_default",
		"menu_bar_default",
	};
}
