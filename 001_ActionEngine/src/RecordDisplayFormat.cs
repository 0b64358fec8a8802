using System;
using System.Globalization;

/// <summary>
/// Renders a record's value by the "display" column of its "RecordData" row: "time" for seconds,
/// "date" for milliseconds since 1970, anything else as a whole number. A tag (such as the level
/// a best score was made on) follows in brackets.
/// </summary>
public static class RecordDisplayFormat
{
    public static string Format(string display, double value, string tag)
    {
        string text;
        switch (display)
        {
            case "time":
                // Total hours, so a play time of a day or more doesn't wrap (25 h is "25:00:00").
                var time = TimeSpan.FromSeconds(value);
                text = ((long)time.TotalHours).ToString(CultureInfo.InvariantCulture) + time.ToString(@"\:mm\:ss", CultureInfo.InvariantCulture);
                break;
            case "date":
                text = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                break;
            default:
                text = ((long)value).ToString("N0", CultureInfo.InvariantCulture);
                break;
        }
        return string.IsNullOrEmpty(tag) ? text : text + " (" + tag + ")";
    }
}
