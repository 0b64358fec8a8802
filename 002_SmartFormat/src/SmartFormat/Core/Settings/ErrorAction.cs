namespace SmartFormat.Core.Settings
{
    /// <summary>
    /// Defines what action to take when a formatting error occurs.
    /// </summary>
    public enum ErrorAction
    {
        /// <summary>
        /// Throws an error
        /// </summary>
        ThrowError,

        /// <summary>
        /// Outputs an error in result
        /// </summary>
        OutputErrorInResult,

        /// <summary>
        /// Ignores an error
        /// </summary>
        Ignore,

        /// <summary>
        /// MaintainTokens
        /// </summary>
        MaintainTokens
    }
}
