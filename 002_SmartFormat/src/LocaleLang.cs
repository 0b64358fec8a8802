/// <summary>
/// 가능한 로케일.
/// </summary>
public enum LocaleLang {
	NONE = -1,

	LANG_ENGLISH = 0,
	LANG_KOREAN = 1,

	/// <summary>
	/// COUNT is 2, the number of real locales. Add new ones before it.
	/// </summary>
	COUNT
}
