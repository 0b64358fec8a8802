/*
 * Tracks total play time and time within the current phase. Both advance from clock ticks only
 * while counting_ is true, which happens after a play-time resume event. PhaseTime resets at each
 * phase start. Only the total recorded at the last successful phase end is saved.
 */
namespace ActionEngine
{
	using System.Collections.Generic;
	using UnityEngine;

	// 시간 수집기
	public sealed class PlayTimeActionCounter : ActionCounterBase, IEventBase, IGameEvent, IPhaseLifecycleEvent, IPlayTimeEvent
	{
		// 총 플레이 타임
		public float TotalTime
		{
			get;
			private set;
		}

		// 현재 스테이지에서의 플레이 타임
		public float PhaseTime
		{
			get;
			private set;
		}

		// 업데이트 이벤트
		public const int ON_UPDATE = 0;

		public PlayTimeActionCounter()
		{
		}

		protected override void OnInitialize()
		{
            // Registers for ticks before zeroing the times. No tick can count yet because
            // counting_ is still false.
            UpdateClock.Clock.Listen(OnClockUpdate);

            TotalTime = 0.0f;
			PhaseTime = 0.0f;
            
            GameContext.Listen<IPlayTimeEvent>(this);
			GameContext.Listen<IPhaseLifecycleEvent>(this);
		}

		public override void SaveState(Dictionary<string, object> savedState)
		{
			// Saves the snapshot from the last successful phase, so time spent in a failed or
			// unfinished phase is not kept.
			savedState.Add(TOTAL_TIME_KEY, lastPhaseTotalTime_);
		}

		public override void RestoreState(Dictionary<string, object> savedState)
		{
            // Runs after OnInitialize, so this replaces the zero set there. PhaseTime stays 0.
            TotalTime = savedState.GetValue<float>(TOTAL_TIME_KEY, 0.0f);
			lastPhaseTotalTime_ = TotalTime;
		}

        private void OnClockUpdate(float deltaTime)
        {
            if (!counting_) {
                return;
            }

            TotalTime += deltaTime;
            PhaseTime += deltaTime;

            // Emits on every counted tick, even when deltaTime is zero.
            Emit(ON_UPDATE);
        }

        void IPlayTimeEvent.OnPlayTimePause()
        {
            counting_ = false;
        }

        void IPlayTimeEvent.OnPlayTimeResume()
        {
            counting_ = true;
        }

        void IPhaseLifecycleEvent.OnPhaseStart()
		{
            PhaseTime = 0.0f;
		}

		void IPhaseLifecycleEvent.OnPhaseEnd(bool success)
		{
			if (success) {
				lastPhaseTotalTime_ = TotalTime;
			}
		}
        
        private bool counting_;
        private float lastPhaseTotalTime_;
        private const string TOTAL_TIME_KEY = "playtime_totaltime";
	}
}
