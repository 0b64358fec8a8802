namespace SmartFormat.Core.Settings
{
    /// <summary>
    /// Defines case sensitivity options.
    /// </summary>
    public enum CaseSensitivityType
    {
        /// <summary>
        /// Indicates the case of alphabetic characters are important when making comparisons.
        /// </summary>
        CaseSensitive,

        /// <summary>
        /// Indicates the case of alphabetic characters should be ignored when making comparisons.
        /// </summary>
        CaseInsensitive,
    }
}
