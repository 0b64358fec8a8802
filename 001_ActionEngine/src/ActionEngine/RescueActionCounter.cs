/*
 * Tracks rescues against a maximum for the current stage. Reset emits ON_RESET and each addition
 * emits ON_UPDATE, so listeners can tell a new target from progress. RescuedCount is not capped at
 * MaxCount.
 */
namespace ActionEngine
{
	using UnityEngine;

    // 구조한 수
	public sealed class RescueActionCounter : ActionCounterBase
	{
        public int MaxCount
        {
            get;
            private set;
        }

        public int RescuedCount
        {
            get;
            private set;
        }

        public const int ON_RESET = 0;
        public const int ON_UPDATE = 1;

        public RescueActionCounter()
        {
        }

        protected override void OnInitialize()
        {
            MaxCount = 0;
            RescuedCount 
                = 0;
        }

        public void Reset(int maxCount)
        {
            MaxCount = maxCount;
            RescuedCount = 0;

            Emit(ON_RESET);
        }

        public void AddRescuedCount(int count = 1)
        {
            RescuedCount += count;

            Emit(ON_UPDATE);
        }
    }
}
