/*
 * Top-level shape of a world data JSON file: gates, worlds in order and extra level sets, each
 * empty by default.
 */
using System.Collections.Generic;
using TinyJSON;

namespace Puppy.WorldData
{
    public sealed class RootData
    {
        public List<GateData> gates = new List<GateData>();
        public List<WorldData> worlds = new List<WorldData>();
        public List<ExtraLevelSetData> extraLevelSets = new List<ExtraLevelSetData>();
    }
}
