/// <summary>
/// Decides when to ask for a review or feedback from a three-state value kept by the helper:
/// NEUTRAL asks once the minimums are met, PENDING asks again after the player passes the last
/// playable level, and DONE stops all asking. Initialize must supply the helper before any other
/// call.
/// </summary>
public sealed class UserFeedbackManager
{
    public const int MIN_STAY_LEVEL = 21;
    public const int MIN_STARS = 3;
    public const int MIN_PLAY_TIME_SEC = 30 * 60;

    private IUserFeedbackExternalHelper helper_;

    public void Initialize(IUserFeedbackExternalHelper helper)
    {
        helper_ = helper;
    }

    public bool IsPossibleToAsk()
    {
        return helper_.GetState() != UserFeedbackState.DONE;
    }

    public void AskUserFeedbackIfPossible(int stayLevel, int stars, int lastPlayableLevel, int totalPlaytime)
    {
        var state = helper_.GetState();

        // 이미 피드백 진행을 완료했다면 더이상 할 것 없음
        if (state == UserFeedbackState.DONE)
        {
            return;
        }

        // All three minimums must hold; e.g. level 21, 3 stars and 1800 seconds pass, while 1799
        // seconds does not.
        bool satisfiesRequirements = stayLevel >= MIN_STAY_LEVEL && stars >= MIN_STARS && totalPlaytime >= MIN_PLAY_TIME_SEC;
        // With lastPlayableLevel 100, stayLevel must be at least 101.
        bool reachedLastLevel = stayLevel >= lastPlayableLevel + 1;

        if (state == UserFeedbackState.NEUTRAL)
        {
            if (satisfiesRequirements)
            {
                // Declining the review moves to PENDING for a later retry, while either answer in
                // the negative branch ends the flow as DONE.
                helper_.AskHowIsGame(() => {
                    helper_.AskPositiveReview(() => {
                        helper_.OpenReviewPage();
                        helper_.SetState(UserFeedbackState.DONE);
                    }, () => {
                        helper_.SetState(UserFeedbackState.PENDING);
                    });
                }, () => {
                    helper_.AskNegativeFeedback(() => {
                        helper_.SendFeedbackMail();
                        helper_.SetState(UserFeedbackState.DONE);
                    }, () => {
                        helper_.SetState(UserFeedbackState.DONE);
                    });
                });
            }
        }
        else if (state == UserFeedbackState.PENDING)
        {
            if (reachedLastLevel)
            {
                helper_.AskHowIsGame(() => {
                    helper_.AskPositiveReview(() => {
                        helper_.OpenReviewPage();
                    }, null);
                }, () => {
                    helper_.AskNegativeFeedback(() => {
                        helper_.SendFeedbackMail();
                    }, null);
                });
                // Set outside the popup callbacks, so DONE is stored whatever the player answers
                // and this is the last time anyone is asked.
                helper_.SetState(UserFeedbackState.DONE);
            }
        }

        // NEUTRAL, 스테이지/별카운트/플레이시간 조건을 채우지 못했다면 패스
    }

    public void ResetState()
    {
        helper_.SetState(UserFeedbackState.NEUTRAL);
    }
}
