// Stand-in for the Facebook SDK (Facebook.Unity.IResult): what every Facebook call answers.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        /// <summary>
        /// Null when the call succeeded.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// True when the player closed the dialog without going on.
        /// </summary>
        bool Cancelled { get; }

        /// <summary>
        /// The answer's JSON object (the real SDK types it IDictionary; a Dictionary here so it
        /// goes straight to the project's FbUser.FromDictionary and dictionary helpers). Null when
        /// there is none.
        /// </summary>
        Dictionary<string, object> ResultDictionary { get; }
    }
}
