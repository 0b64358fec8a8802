/*
 * Measures elapsed time against a limit. It listens to the update clock for ticks and to play-time
 * pause and resume events. counting_ starts false, so clock ticks are ignored until the first
 * OnPlayTimeResume arrives.
 */
namespace ActionEngine
{
    using UnityEngine;

    // 게임 타임 저장용 수집기
    public sealed class BossTimeActionCounter : ActionCounterBase, IEventBase, IGameEvent, IPlayTimeEvent
	{        
        // 제한 시간
		public float LimitTime
        {
            get;
            private set;
        }

        // 남은 시간
        public float RemainingTime
        {
            get
            {
                // Clamped at zero. For example, a limit of 60 with 65 elapsed gives 0, not -5.
                return Mathf.Max(0.0f, LimitTime - elapsedTime_);
            }
        }

        // 업데이트
        public const int ON_UPDATE = 0;

        public BossTimeActionCounter()
		{
		}
		
		protected override void OnInitialize()
		{
            UpdateClock.Clock.Listen(OnClockUpdate);
            GameContext.Listen<IPlayTimeEvent>(this);
        }

        private void OnClockUpdate(float deltaTime)
        {
            if (!counting_) {
                return;
            }

            // While counting, this emits ON_UPDATE on every clock tick.
            IncreaseTime(deltaTime);
        }

		/// <summary>
		/// Clears only the elapsed time and does not change counting_, so a paused counter stays
		/// paused after a reset.
		/// </summary>
		public void Reset(float limitTime)
		{
            LimitTime = limitTime;
			elapsedTime_ = 0.0f;
			
            Emit(ON_UPDATE);
		}

        public void IncreaseTime(float time)
        {
            elapsedTime_ += time;

            Emit(ON_UPDATE);
        }

        public void OnPlayTimePause()
        {
            counting_ = false;
        }

        public void OnPlayTimeResume()
        {
            counting_ = true;
        }

        private float elapsedTime_;
        private bool counting_;
    }
}
