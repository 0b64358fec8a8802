namespace SmartFormat.Core.Output
{
    /// <summary>
    /// Provides abstraction how to write formatted output.<br />
    /// See <see cref="StringOutput"/>, <see cref="FileOutput"/>.
    /// </summary>
    public interface IOutput
    {
        /// <summary>
        /// Writes the formatted result
        /// </summary>
        /// <param name="text">The string to write.</param>
        /// <param name="formattingInfo">The related <see cref="Extensions.IFormattingInfo"/>.</param>
        void Write(string text, Extensions.IFormattingInfo formattingInfo);

        /// <summary>
        /// Writes the formatted result
        /// </summary>
        /// <param name="text">The string to write.</param>
        /// <param name="startIndex">The index where the substring to write begins.</param>
        /// <param name="length">The length of the substring.</param>
        /// <param name="formattingInfo">The related <see cref="Extensions.IFormattingInfo"/>.</param>
        void Write(string text, int startIndex, int length, Extensions.IFormattingInfo formattingInfo);
    }
}
