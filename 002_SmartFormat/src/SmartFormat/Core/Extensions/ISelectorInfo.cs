using System.ComponentModel;

using SmartFormat.Core.Settings;
using SmartFormat.Core.Formatting;
using SmartFormat.Core.Parsing;

namespace SmartFormat.Core.Extensions
{
    /// <summary>
    /// <para>Provides information about the current evaluated selector in terms of its value and of the underlying (grand-)parent value of a template placeholder.</para>
    /// <para>Mainly used in Extension methods <see cref="ISource.TryEvaluateSelector"/> and <see cref="IFormatter.TryEvaluateFormat"/>.</para>
    /// </summary>
    public interface ISelectorInfo
    {
        /// <summary>
        /// The current value
        /// </summary>
        object CurrentValue { get; }

        /// <summary>
        /// Sets the resulting object.<br />
        /// The result will be passed to the next call of the
        /// <see cref="ISource.TryEvaluateSelector"/> method as parent object.<br />
        /// If the last source extension in a chain returns success, the result will be taken
        /// as the final result that will be passed to the formatters.
        /// </summary>
        object Result { set; }

        /// <summary>
        /// CurrentSelector
        /// </summary>
        Selector Selector { get; }

        /// <summary>
        /// Gets the underlying placeholder
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        Placeholder Placeholder { get; }

        /// <summary>
        /// Gets the underlying <see cref="FormattingInfo"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        FormatDetails FormatDetails { get; }
    }
}
