namespace SmartFormat.Core.Extensions
{
    /// <summary>
    /// A Source extension evaluates a selectorInfo's Selector by insert more or less sophistication logic.<br />
    /// It should use the <see cref="SmartFormatter.Settings"/> <see cref="SmartSettings.Parser"/>'s <see cref="SmartFormat.Core.Settings.SmartSettings.CaseSensitivity"/>.<br />
    /// The Source instance must return True in <see cref="TryEvaluateSelector"/> if the selectorInfo's Selector was evaluated and resulted in a PlaceholderResult.
    /// </summary>
    public interface ISource
    {
        /// <summary>
        /// Evaluates the selector using the result from the previous source.<br />
        /// The implementation should get the current value from the <see cref="ISelectorInfo.CurrentValue"/> property and examine the current Selector's <see cref="Parsing.Selector.Operator"/>.
        /// Then set <see cref="ISelectorInfo.Result"/> with the manipulated version to be passed along to the next source.
        /// This method should return True only if it was the source of the selector value, such as the default reflection source.
        /// All other sources should return just the value with no manipulation.
        /// </summary>
        /// <param name="selectorInfo"></param>
        /// <returns></returns>
        bool TryEvaluateSelector(ISelectorInfo selectorInfo);
    }
}
