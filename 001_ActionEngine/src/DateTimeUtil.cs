using System;
using System.Globalization;

public static class DateTimeUtil
{
    /// <summary>
    /// The Unix epoch, in UTC.
    /// </summary>
    public static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Milliseconds from Jan1st1970 to the given time, taken as UTC.
    /// </summary>
    public static long GetTimeMillis(DateTime dateTime)
    {
        return (long)(dateTime.ToUniversalTime() - Jan1st1970).TotalMilliseconds;
    }

    /// <summary>
    /// A remaining time as "H:MM:SS" ("2:05:09"), or "MM:SS" under an hour; below zero counts as
    /// zero and part seconds are rounded up.
    /// </summary>
    public static string FormatTime(float seconds)
    {
        int total = Math.Max(0, (int)Math.Ceiling(seconds));
        int hours = total / 3600;
        int minutes = (total / 60) % 60;
        int secs = total % 60;
        if (hours > 0)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", hours, minutes, secs);
        }
        return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", minutes, secs);
    }

    /// <summary>
    /// A play time as "M:SS" ("1:05"), whole seconds; minutes are not wrapped into hours.
    /// </summary>
    public static string FormatTime2(float seconds)
    {
        int total = Math.Max(0, (int)seconds);
        return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", total / 60, total % 60);
    }

    /// <summary>
    /// A countdown as seconds with hundredths ("12.34"); below zero counts as zero.
    /// </summary>
    public static string FormatTime3(float seconds)
    {
        return Math.Max(0f, seconds).ToString("0.00", CultureInfo.InvariantCulture);
    }
}
