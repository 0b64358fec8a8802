/*
 * Base class for per-phase usage limits. A subclass supplies ParseLimit to pick its field from the
 * map's limit data. Count is reset at initialization and after every phase change. Subclasses add
 * the game events that call IncreaseCount, and listeners follow ON_CHANGE.
 */
namespace ActionEngine
{
    using UnityEngine;

    /// <summary>
    /// 스테이지마다 제한이 있는 횟수 수집기
    /// </summary>
    public abstract class LimitedPhaseActionCounterBase : ActionCounterBase, IEventBase, IGameEvent, IPhaseChangeEvent
    {
        // 제한 횟수
        public int Limit
        {
            get;
            private set;
        }

        // 사용한 횟수
        public int Count
        {
            get;
            private set;
        }

        // 남은 횟수
        public int Remaining
        {
            get
            {
                // Clamped at zero. A limit of 5 with 7 uses gives 0.
                return Mathf.Max(0, Limit - Count);
            }
        }

        // 변경 이벤트
        public const int ON_CHANGE = 0;

        protected override void OnInitialize()
        {
            Limit = 0;
            Count = 0;
            // Reads the active map, so GameContext.ActiveMap must already be set when the counter
            // is created.
            Reset(GameContext.ActiveMap.limitData);
            GameContext.Listen<IPhaseChangeEvent>(this);
        }

        public void Reset(MapLimitData limitData)
        {
            Limit = ParseLimit(limitData);
            Count = 0;

            Emit(ON_CHANGE);
        }

        public void IncreaseCount(int count = 1)
        {
            Count += count;

            Emit(ON_CHANGE);
        }

        /// <summary>
        /// Extra allowance lasts only until the next Reset, which recomputes Limit from map data.
        /// </summary>
        public void AddLimit(int count)
        {
            Limit += count;

            Emit(ON_CHANGE);
        }

        public void OnPhaseChangeStart()
        {
        }

        public void OnPhaseChanged()
        {
            // Reloads from the map that is active after the change, so both Count and any AddLimit
            // bonus start over.
            Reset(GameContext.ActiveMap.limitData);
        }

        protected abstract int ParseLimit(MapLimitData limitData);
    }
}
