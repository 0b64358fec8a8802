/*
 * One world's number and its level entries; FirstLevel and LastLevel read the level numbers of the
 * first and last entries in list order, not the smallest or largest, and return -1 when the world
 * has no levels.
 */
using System.Collections.Generic;
using TinyJSON;

namespace Puppy.WorldData
{
	public sealed class WorldData
	{
        public int world;
		public List<LevelData> levels = new List<LevelData>();

        public int FirstLevel
        {
            get
            {
                if (levels.Count <= 0)
                {
                    return -1;
                }
                else
                {
                    return levels[0].level;
                }
            }
        }

        public int LastLevel
        {
            get
            {
                if (levels.Count <= 0)
                {
                    return -1;
                }
                else
                {
                    return levels[levels.Count-1].level;
                }
            }
        }
	}
}
