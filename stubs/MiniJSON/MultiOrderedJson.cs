// Stand-in for the project's MiniJSON variant MultiOrderedJson: JSON objects kept in key order, repeated keys included, in the project's MultiOrderedDictionary.
using System.Collections.Generic;

namespace MiniJSON
{
    public static class MultiOrderedJson
    {
        /// <summary>
        /// Parses JSON text: objects become MultiOrderedDictionary in file order (a repeated key
        /// keeps every value), arrays List&lt;object&gt;, whole numbers int (long when too big),
        /// other numbers double, then string, bool and null. Malformed text throws
        /// System.Text.Json.JsonException.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            return JsonTreeReader.Parse(json, BuildDictionary, true);
        }

        static object BuildDictionary(List<KeyValuePair<string, object>> members)
        {
            var dict = new MultiOrderedDictionary();
            for (int i = 0; i < members.Count; i++)
            {
                dict.Add(members[i].Key, members[i].Value);
            }
            return dict;
        }
    }
}
