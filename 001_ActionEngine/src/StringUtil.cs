using System.Globalization;

public static class StringUtil
{
    /// <summary>
    /// The number in invariant digits, with thousands separators ("1,234,567") when useComma.
    /// </summary>
    public static string NumberAsString(int number, bool useComma)
    {
        return number.ToString(useComma ? "#,0" : "0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The English ordinal suffix: 1 "st", 2 "nd", 3 "rd", 11 to 13 "th", 21 "st", others "th".
    /// </summary>
    public static string GetOrdinalSuffix(int number)
    {
        int lastTwo = System.Math.Abs(number) % 100;
        if (lastTwo >= 11 && lastTwo <= 13)
        {
            return "th";
        }

        switch (lastTwo % 10)
        {
            case 1:
                return "st";
            case 2:
                return "nd";
            case 3:
                return "rd";
            default:
                return "th";
        }
    }

    /// <summary>
    /// The first maxLength characters of text; shorter text and null come back as they are.
    /// </summary>
    public static string Truncate(string text, int maxLength)
    {
        if (text == null || text.Length <= maxLength)
        {
            return text;
        }
        return text.Substring(0, maxLength);
    }

    /// <summary>
    /// True for a string that is neither null nor empty.
    /// </summary>
    public static bool HasValue(this string text)
    {
        return !string.IsNullOrEmpty(text);
    }

    /// <summary>
    /// text without prefix at its start; text that does not start with prefix is returned as it is.
    /// </summary>
    public static string StripPrefix(this string text, string prefix)
    {
        if (text != null && !string.IsNullOrEmpty(prefix) && text.StartsWith(prefix, System.StringComparison.Ordinal))
        {
            return text.Substring(prefix.Length);
        }
        return text;
    }
}
