using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Font settings of a text style in one language: the font, and how the original size changes
/// (size * sizeRatio + sizeDelta).
/// </summary>
public sealed class LocaleFontPreset
{
    public Font font;
    public float sizeRatio = 1f;
    public float sizeDelta = 0f;
}

/// <summary>
/// Texts of the current language, read from the strings file (Resources "Locale/strings"):
/// <code>
/// { "en": { "id": "text", ... }, "ko": { ... },
///   "font_presets": { "en": { "preset": { "font": "path", "sizeRatio": 1, "sizeDelta": 0 } } } }
/// </code>
/// A text missing in the current language falls back to English, then to the id itself.
/// </summary>
public sealed class Locale
{
    private const string RESOURCE_PATH = "Locale/strings";
    private const string FALLBACK_LANG_CODE = "en";

    private static Locale instance_;

    public static Locale Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new Locale();
                instance_.Load();
            }
            return instance_;
        }
    }

    /// <summary>
    /// Raised after the language changes, so texts on screen can be applied again.
    /// </summary>
    public event Action OnLocaleUpdate;

    private LocaleLang lang_ = LocaleLang.LANG_ENGLISH;
    private Dictionary<string, object> root_ = new Dictionary<string, object>();
    private Dictionary<string, object> texts_ = new Dictionary<string, object>();
    private Dictionary<string, object> fallbackTexts_ = new Dictionary<string, object>();
    private readonly Dictionary<string, LocaleFontPreset> fontPresets_ = new Dictionary<string, LocaleFontPreset>();

    public static string Text(string id)
    {
        return Instance.GetText(id);
    }

    /// <summary>
    /// The text with {0}, {1}... replaced by the arguments, as string.Format does.
    /// </summary>
    public static string Format(string id, params object[] args)
    {
        return string.Format(Instance.GetText(id), args);
    }

    /// <summary>
    /// The preset of that name in the current language, or null when there is none.
    /// </summary>
    public static LocaleFontPreset FontPreset(string presetName)
    {
        if (string.IsNullOrEmpty(presetName))
        {
            return null;
        }

        LocaleFontPreset preset;
        Instance.fontPresets_.TryGetValue(presetName, out preset);
        return preset;
    }

    public LocaleLang GetLang()
    {
        return lang_;
    }

    public void SetLang(LocaleLang lang)
    {
        lang_ = lang;
        SelectLang();

        if (OnLocaleUpdate != null)
        {
            OnLocaleUpdate();
        }
    }

    /// <summary>
    /// The ids under a group, without the group prefix and in file order: "tips" gives "a" for
    /// "tips.a".
    /// </summary>
    public List<string> GetIds(string group)
    {
        var prefix = group + ".";
        var ids = new List<string>();
        foreach (var key in texts_.Keys)
        {
            if (key.StartsWith(prefix, StringComparison.Ordinal))
            {
                ids.Add(key.Substring(prefix.Length));
            }
        }
        return ids;
    }

    private string GetText(string id)
    {
        if (id == null)
        {
            return string.Empty;
        }

        object text;
        if (texts_.TryGetValue(id, out text) && text != null)
        {
            return text.ToString();
        }
        if (fallbackTexts_.TryGetValue(id, out text) && text != null)
        {
            return text.ToString();
        }
        return id;
    }

    private void Load()
    {
        var asset = Resources.Load<TextAsset>(RESOURCE_PATH);
        if (asset != null)
        {
            root_ = Json.Deserialize(asset.text) as Dictionary<string, object>;
        }
        if (root_ == null)
        {
            root_ = new Dictionary<string, object>();
        }

        fallbackTexts_ = GetSection(root_, FALLBACK_LANG_CODE);
        SelectLang();
    }

    private void SelectLang()
    {
        var code = GetLangCode(lang_);
        texts_ = GetSection(root_, code);

        fontPresets_.Clear();
        var presets = GetSection(GetSection(root_, "font_presets"), code);
        foreach (var pair in presets)
        {
            var dic = pair.Value as Dictionary<string, object>;
            if (dic == null)
            {
                continue;
            }

            var preset = new LocaleFontPreset();
            object value;
            if (dic.TryGetValue("font", out value) && value != null)
            {
                preset.font = Resources.Load<Font>(value.ToString());
            }
            if (dic.TryGetValue("sizeRatio", out value) && value != null)
            {
                preset.sizeRatio = Convert.ToSingle(value);
            }
            if (dic.TryGetValue("sizeDelta", out value) && value != null)
            {
                preset.sizeDelta = Convert.ToSingle(value);
            }
            fontPresets_[pair.Key] = preset;
        }
    }

    private static Dictionary<string, object> GetSection(Dictionary<string, object> dic, string key)
    {
        object section;
        if (dic.TryGetValue(key, out section) && section is Dictionary<string, object>)
        {
            return (Dictionary<string, object>)section;
        }
        return new Dictionary<string, object>();
    }

    private static string GetLangCode(LocaleLang lang)
    {
        switch (lang)
        {
            case LocaleLang.LANG_KOREAN:
                return "ko";
            default:
                return FALLBACK_LANG_CODE;
        }
    }
}
