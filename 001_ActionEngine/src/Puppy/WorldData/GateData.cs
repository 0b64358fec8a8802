/*
 * Gate settings tied to a world level; WorldDataManager indexes gates by that level.
 */
namespace Puppy.WorldData
{
	public sealed class GateData
	{
        public int level;
        public int lockerCount = 3;
        public int unlockTime = 60; // minutes
	}
}
