// Stand-in for the Facebook SDK's result objects (Facebook.Unity results): plain, one class answers graph, login and app request calls.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal sealed class FacebookResult : IGraphResult, ILoginResult, IAppRequestResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public Dictionary<string, object> ResultDictionary { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
    }
}
