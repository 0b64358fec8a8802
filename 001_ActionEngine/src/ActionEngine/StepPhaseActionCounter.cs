/*
 * Limits character steps per phase using the map's stepLimit. Each step start adds one to the
 * count, and step completion is ignored. base.OnInitialize runs first to set the limit and
 * phase-change handling.
 */
namespace ActionEngine
{
    /// <summary>
    /// 스탭 횟수 수집기
    /// </summary>
    public sealed class StepPhaseActionCounter : LimitedPhaseActionCounterBase, ICharacterStepEvent, IEventBase, IGameEvent
    {
        public StepPhaseActionCounter()
        {
        }

        void ICharacterStepEvent.OnCharacterStepStart()
        {
            IncreaseCount();
        }

        void ICharacterStepEvent.OnCharacterStepComplete()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            GameContext.Listen<ICharacterStepEvent>(this);
        }

        protected override int ParseLimit(MapLimitData limitData)
        {
            return limitData.stepLimit;
        }
    }
}
