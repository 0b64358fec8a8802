/*
 * Pins down how MultiOrderedDictionary handles repeated keys and how LevelId forms its resource
 * identifier, two small behaviours the rest of the data code depends on.
 */
using System.Collections;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    // Rules of the small data types that the world data, action scripts and level ids rest on.
    public class DataRulesTests
    {
        [Fact]
        public void MultiOrderedDictionary_keeps_repeated_keys_in_call_order()
        {
            var dic = new MultiOrderedDictionary();
            dic.Add("move", 1);
            dic.Add("wait", 2);
            dic.Add("move", 3);

            Assert.Equal(2, dic.GetValueCount("move"));
            // The index counts occurrences of that key: index 1 of move is the second move added,
            // value 3, not the entry at overall position 1.
            Assert.Equal(3, dic.Get("move", 1));
            Assert.Null(dic.Get("missing", 0));
            var keys = new List<string>();
            // Enumeration yields every entry, repeated keys included, in the order they were
            // added.
            foreach (DictionaryEntry e in dic) keys.Add((string)e.Key);
            Assert.Equal(new[] { "move", "wait", "move" }, keys);
        }

        [Fact]
        public void LevelId_resource_identifier_prefixes_the_category_of_hidden_levels()
        {
            Assert.Equal("12", LevelId.WorldLevel(12).ToResourceIdentifier());
            Assert.Equal("abc@5", LevelId.HiddenLevel("abc", 5).ToResourceIdentifier());
        }
    }
}
