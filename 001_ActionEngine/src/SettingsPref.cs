/// <summary>
/// Player settings: sound, background music and the language. Sound and music are on until the
/// player turns them off.
/// </summary>
public sealed class SettingsPref : PreferenceBase
{
    private const string KEY_PLAY_SOUND = "play_sound";
    private const string KEY_PLAY_BGM = "play_bgm";
    private const string KEY_LANGUAGE = "language";

    public override string GetName()
    {
        return "SettingsPref";
    }

    public bool PlaySound
    {
        get { return GetDataValue(KEY_PLAY_SOUND, true); }
    }

    public bool PlayBgm
    {
        get { return GetDataValue(KEY_PLAY_BGM, true); }
    }

    public void ToggleSound()
    {
        SetDataValue(KEY_PLAY_SOUND, !PlaySound);
    }

    public void ToggleBgm()
    {
        SetDataValue(KEY_PLAY_BGM, !PlayBgm);
    }

    /// <summary>
    /// The stored LocaleLang as an int, or defValue when none is stored.
    /// </summary>
    public int GetLanguage(int defValue)
    {
        return GetDataValue(KEY_LANGUAGE, defValue);
    }
}
