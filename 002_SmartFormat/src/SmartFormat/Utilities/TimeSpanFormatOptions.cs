using System.Globalization;

namespace SmartFormat.Utilities
{
    /// <summary>
    /// Extension methods for <see cref="System.TimeSpan"/>.
    /// <para>Supports truncating, abbreviations, and "LESS THAN" expressions.</para>
    /// </summary>
    /// <example>
    /// <para>Sample output using abbreviations:</para>
    /// <para>
    ///     34d 19h 17m 36.8s
    /// </para>
    /// <para>The same TimeSpan with "LESS THAN" option prepended:</para>
    /// <para>
    ///     less than 2mo
    /// </para>
    /// </example>
    /// <typeparam name="Truncate">
    /// Truncate options only apply when no range options are provided.<br />
    /// If the incoming value is not in the given range, truncation will be bypassed.<br />
    /// </typeparam>
    /// <typeparam name="Shortest">
    /// This is the default. Reduces overall length by removing any leading zero-valued time ranges that should occur before the smallest time range.
    /// </typeparam>
    /// <typeparam name="Fill">
    /// The same as Shortest except that in cases where no leading zero-valued time ranges precede the smallest time range, that range stops at the seconds range.
    /// </typeparam>
    /// <typeparam name="Full">
    /// OUTPUTS ALL RESULTS REGARDLESS OF VALUE
    /// </typeparam>
    ///
    /// <typeparam name="Abbreviate">
    /// Abbreviations take precedence over <see cref="When_OutputRangeOptions"/>.
    /// Outputs only the Year month, or day for a given TimeSpan.<br />
    /// </typeparam>
    ///
    /// <typeparam name="_Abbreviate">
    /// Shortcut for truncating setting of DaySpanFormatOptions.Abbreviate |
    ///     DaySpanFormatOptions.AbbreviateOff
    /// </typeparam>
    /// <typeparam name="_LessThan">
    /// Shortcut for truncating settings of DaySpanFormatOptions.LessThan |
    ///     DaySpanFormatOptions.LessThanOff
    /// </typeparam>
    /// <typeparam name="_Range">
    /// Shortcut for truncating range settings consisting of DaySpanFormatOptions.RangeMilliSeconds |
    ///     DaySpanFormatOptions.RangeSeconds | DaySpanFormatOptions.RangeMinutes |
    ///     DaySpanFormatOptions.RangeHours | DaySpanFormatOptions.RangeDays |
    ///     DaySpanFormatOptions.RangeWeeks;
    /// </typeparam>
    /// <typeparam name="_Truncate">
    /// Shortcut for truncating settings when no range options are provided consisting of: <br />
    /// DaySpanFormatOptions.TruncateShortest | DaySpanFormatOptions.TruncateFill |
    /// DaySpanFormatOptions.TruncateFull;
    /// </typeparam>
    [System.Flags]
    public enum TimeSpanFormatOptions
    {
        /// <summary>
        /// Inherit from either the current culture formats, or the default culture.
        /// <see cref="CultureInfo.NumberFormat"/> and <see cref="CultureInfo.DateTimeFormat"/> (if required).
        /// </summary>
        InheritDefaults = 0,

        /// <summary>
        /// Abbreviate a year or month this way "yr" or "mo" and "d" for days to save space
        /// </summary>
        Abbreviate = 1,

        /// <summary>
        /// Abbreviate how day ranges are indicated.
        /// </summary>
        AbbreviateOff = 2,

        /// <summary>
        /// Useful when approximating time and not exact
        /// </summary>
        LessThan = 4,

        /// <summary>
        /// Turns off "expressions less than" output when the value does not conform to being less than any set range the programmer set
        /// </summary>
        LessThanOff = 8,

        /// <summary>
        /// Shorten the length of the output string. Does not apply when range options are included.<br />
        /// Value must be within a given range when in conjunction with other range options!
        /// </summary>
        TruncateShortest = 16,

        /// <summary>
        ///  Truncation will continue to the seconds range when no leading zero-valued minutes or hours ranges precede the smallest default time range.
        /// </summary>
        TruncateAuto = 32,

        /// <summary>
        /// When smallest default range is not higher than the seconds range, causes truncation to stop at the the seconds range.
        /// </summary>
        TruncateFill = 64,

        /// <summary>
        /// Useful for task performance indicators and other time inclusive mechanisms which need an expanded description of the day, time and of it's place in the week.
        /// </summary>
        TruncateFull = 128,

        /// <summary>
        /// Returns an EMPTY output for the range if the value of the DaySpan is outside the range
        /// </summary>
        RangeMilliSeconds = 256,

        /// <summary>
        /// Returns an EMPTY output for the range if the value of the DaySpan is outside the range
        /// </summary>
        RangeSeconds = 512,

        /// <summary>
        /// Returns an EMPTY output for the range if the value of the DaySpan is outside the range
        /// </summary>
        RangeMinutes = 1024,

        /// <summary>
        /// Returns an EMPTY output for the range if the value of the DaySpan is outside the range
        /// </summary>
        RangeHours = 2048,

        /// <summary>
        /// Returns an EMPTY output for the range if the value of the DaySpan is outside the range
        /// <para>NOT ADVISABLE IN MOST CIRCUMSTANCES - rendered unused when <see cref="Abbreviate"/> options are used.</para>
        /// </summary>
        RangeDays = 4096,

        /// <summary>
        /// Returns an EMPTY output for the range if the value of the DaySpan is outside the range
        /// </summary>
        RangeWeeks = 8192,

        /// <summary>
        /// The four underscore masks cover disjoint bits: 0-1, 2-3, 4-7 and 8-13. options &amp;
        /// mask pulls out one group, and options &amp; ~mask clears it before a new choice is ORed
        /// in. _Abbreviate is 1 | 2 = 3. Nothing here stops both of its bits being set, so code
        /// reading the pair decides which wins.
        /// </summary>
        _Abbreviate = Abbreviate | AbbreviateOff,
        /// <summary>
        /// _LessThan is 4 | 8 = 12, pairing LessThan with its opposite LessThanOff.
        /// </summary>
        _LessThan   = LessThan | LessThanOff,
        /// <summary>
        /// _Truncate is 16 | 32 | 64 | 128 = 240, TruncateAuto included. Zero after masking means
        /// no truncation choice was given, the same as InheritDefaults.
        /// </summary>
        _Truncate   = TruncateShortest | TruncateFill | TruncateAuto | TruncateFull,
        /// <summary>
        /// _Range is 256 + 512 + 1024 + 2048 + 4096 + 8192 = 16128. Test for any range with
        /// (options &amp; _Range) != 0; HasFlag(_Range) is true only when all six bits are set.
        /// </summary>
        _Range      = RangeMilliSeconds | RangeSeconds | RangeMinutes | RangeHours | RangeDays | RangeWeeks
    }
}
