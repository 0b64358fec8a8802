using System;

namespace SmartFormat.Core.Extensions
{
    /// <summary>
    /// Extension to <see cref="SmartFormat.Core.Formatting.FormatterBase"/>
    /// as an enhanced version of <see cref="IFormatProvider"/>
    /// </summary>
    public interface IFormatter
    {
        /// <summary>
        /// Gets or sets the name of the formatter.<br />
        /// If a formatter is be added to a SmartFormatter instance, Extensions with the same name will be replaced.
        /// </summary>
        string[] Names { get; set; }

        /// <summary>
        /// This method evaluates a specific formattingparameters and outputs the result to an IOutput.
        /// Generally should start with the formatting value, then attempt to find an IFormatProvider,
        /// and convert the source using that.
        /// </summary>
        /// <param name="formattingInfo"></param>
        /// <returns></returns>
        bool TryEvaluateFormat(IFormattingInfo formattingInfo);
    }
}
