/*
 * Totals the player's score. The score starts from a base derived from the mode's score data, then
 * grows with steps, cookies, view rotations and time played. Listeners are told on a clock tick
 * only when the score has changed since the last notification. Saving stores the values from the
 * last successful phase end rather than the live values.
 */
namespace ActionEngine
{
	using UnityEngine;
	using System.Collections.Generic;

	// 총점 수집기
	public sealed class OverallScoreActionCounter : ActionCounterBase, ICharacterStepEvent, IEventBase, IGameEvent, IPhaseLifecycleEvent, IPlayTimeEvent, ICookieEvent, IRotationEvent
	{
		// 총 점수
		public float OverallScore
		{
			get
			{
				return overallScore_;
			}
		}

		// 점수 이벤트
		public const int ON_UPDATE = 1;

		// 최고 점수
		public float MaxScore
		{
			get
			{
				return maxScore_;
			}
		}

        // 별 획득 계산용 최고 점수
        public float MaxScoreForStar
        {
            get
            {
                return maxScoreForStar_;
            }
        }

        // 쿠키 합산 점수
        public int CookieScore
		{
			get
			{
				return cookieScore_;
			}
		}

		// 비율
		public float Percent
		{
			get
			{
                // Guards against dividing by zero when the mode data gives no maximum.
                if (maxScore_ <= 0.0f) {
                    return 0.0f;
                }

                // For example, a score of 150 against a maximum of 300 gives 0.5. Anything above
                // the maximum gives 1.
                return Mathf.Clamp01(overallScore_ / maxScore_);
            }
        }

        // 별 계산용 비율
        public float PercentForStar
        {
            get
            {
                if (maxScoreForStar_ <= 0.0f) {
                    return 0.0f;
                }

                return Mathf.Clamp01(overallScore_ / maxScoreForStar_);
            }
        }

        /// <summary>
        /// The base score and both maximums are computed here. RestoreState runs afterwards and
        /// replaces only overallScore_ and cookieScore_, so the maximums always come from mode
        /// data.
        /// </summary>
        protected override void OnInitialize()
		{
			GameContext.Listen<IPhaseLifecycleEvent>(this);
			GameContext.Listen<ICookieEvent>(this);
            GameContext.Listen<ICharacterStepEvent>(this);
            GameContext.Listen<IRotationEvent>(this);
            GameContext.Listen<IPlayTimeEvent>(this);

            dataManager_ = Backpack.Locator.Resolve<DataManager>();

            var provider = dataManager_.GetProvider<PlayRuleDataProvider>();
            scoreConfig_ = provider.PlayRule.score_config;

            modeScoreData_ = GameContext.PlayModeRule.ScoreData;
            overallScore_ = modeScoreData_.bigCookieOnlyTotalCost * 2.0f; // 소모값이 100호라면, 획득값은 200이어야 한다 (2배 곱셈)
			// maxScore_ and maxScoreForStar_ share the same base. With a cost of 100, the base is
			// 200, so maxScore_ is 200 + bestWayTotalScore and maxScoreForStar_ is 200 +
			// bigCookieOnlyTotalScore.
			maxScore_ = overallScore_ + modeScoreData_.bestWayTotalScore;
            maxScoreForStar_ = (overallScore_ + modeScoreData_.bigCookieOnlyTotalScore);

            UpdateClock.Clock.Listen(OnClockUpdate);
        }

        /// <summary>
        /// Dictionary.Add throws if these keys are already present, so only one counter may write
        /// them per save.
        /// </summary>
        public override void SaveState(Dictionary<string, object> savedState)
		{
			savedState.Add(SCORE_KEY, lastPhaseOverallScore_);
			savedState.Add(COOKIE_KEY, lastPhaseCookieScore_);
		}

		public override void RestoreState(Dictionary<string, object> savedState)
		{
			overallScore_ = savedState.GetValue<float>(SCORE_KEY, 0.0f);
			cookieScore_ = savedState.GetValue<int>(COOKIE_KEY, 0);

			// The restored values also become the last-phase snapshot, so saving again before any
			// phase succeeds writes the same numbers back.
			lastPhaseOverallScore_ = overallScore_;
			lastPhaseCookieScore_ = cookieScore_;
		}

        private void OnClockUpdate(float deltaTime)
        {
            // countingTime_ starts false, so time score accrues only after a play-time resume
            // event.
            if (countingTime_) {
                AddScore(modeScoreData_.timeScore * deltaTime);

            }

            // lastEmitScore_ starts at -1 and the score never goes below 0, so the first tick
            // always emits.
            if (lastEmitScore_ != overallScore_) {
                Emit(ON_UPDATE);
                lastEmitScore_ = overallScore_;
            }
        }

        public void AddScore(float score)
		{
			overallScore_ += score;

            // Negative additions are allowed, but the total is floored at 0.
            if (overallScore_ < 0.0f) {
                overallScore_ = 0.0f;
            }
		}

        /// <summary>
        /// A failed phase leaves the snapshot unchanged, so its points are not saved.
        /// </summary>
        void IPhaseLifecycleEvent.OnPhaseEnd(bool success)
        {
            if (success) {
                lastPhaseOverallScore_ = overallScore_;
                lastPhaseCookieScore_ = cookieScore_;
            }
        }

        void ICharacterStepEvent.OnCharacterStepStart()
        {
            var stepScore = modeScoreData_.stepScore;
            AddScore(stepScore);
        }

        void ICharacterStepEvent.OnCharacterStepComplete()
        {
        }

        /// <summary>
        /// Two totals change here: the raw cookie value goes into cookieScore_, and that value
        /// multiplied by the mode's cookieScore goes into the score. For example, a cookie worth 3
        /// with a multiplier of 10 adds 30.
        /// </summary>
        void ICookieEvent.OnCookieTouched(CookieFlatObjectBase cookie)
        {
            cookieScore_ += cookie.score;
            var cookieScore = modeScoreData_.cookieScore * cookie.score;
            AddScore(cookieScore);
        }

        /// <summary>
        /// Only a real change of view scores; a call with changed false adds nothing.
        /// </summary>
        void IRotationEvent.OnViewTypeChanged(ViewType viewType, bool changed)
        {
            if (changed) {
                var rotationScore = modeScoreData_.rotationScore;
                AddScore(rotationScore);
            }
        }

        void IPlayTimeEvent.OnPlayTimePause()
        {
            countingTime_ = false;
        }

        void IPlayTimeEvent.OnPlayTimeResume()
        {
            countingTime_ = true;
        }

        void IRotationEvent.OnObstacleFound()
        {
        }

        void IRotationEvent.OnRotationEnd(Vector3 angle)
        {
        }

        void IRotationEvent.OnRotationStart()
        {
        }

        void IPhaseLifecycleEvent.OnPhaseStart()
        {
        }

        private float overallScore_;
		private float maxScore_;
        private float maxScoreForStar_;

        private int cookieScore_;
		private DataManager dataManager_;
		private PlayModeScoreData modeScoreData_;
		private ScoreConfig scoreConfig_;
        private bool countingTime_;
		private float lastPhaseOverallScore_;
		private int lastPhaseCookieScore_;
        /// <summary>
        /// Set to a value the score can never reach so the first clock tick emits ON_UPDATE.
        /// </summary>
        private float lastEmitScore_ = -1.0f;

		private const string SCORE_KEY = "overall_score_score";
		private const string COOKIE_KEY = "overall_score_cookie";
	}
}
