/*
 * One named set of extra levels, stored by its category in WorldDataManager.
 */
using System.Collections.Generic;

namespace Puppy.WorldData
{
	public sealed class ExtraLevelSetData
	{
        public string category;
        public List<LevelData> levels = new List<LevelData>();
	}
}
