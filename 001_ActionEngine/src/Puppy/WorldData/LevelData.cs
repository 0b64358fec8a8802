/*
 * One level entry read from world data, able to build its own LevelId.
 */
using TinyJSON;

namespace Puppy.WorldData
{
    public sealed class LevelData
    {
        public string category;
        public int world, level;
        public int phaseCount;
        public MapGroupData mapGroup;
        public PlayMode mode;

        public LevelId GetLevelId()
        {
            // A non-empty category marks a hidden level in that set; otherwise only level
            // identifies it and world is ignored.
            if (!string.IsNullOrEmpty(category))
            {
                return LevelId.HiddenLevel(category, level);
            }

            return LevelId.WorldLevel(level);
        }
    }
}
