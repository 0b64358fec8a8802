using System;
using UnityEngine;

/// <summary>
/// NEUTRAL is 0, so feedback starts neutral.
/// </summary>
public enum UserFeedbackState
{
    NEUTRAL = 0,
    PENDING,
    DONE,
}

/// <summary>
/// Tracks review or feedback state and asks the player through callbacks, leaving the choice of
/// view to the caller.
/// </summary>
public interface IUserFeedbackExternalHelper
{
    UserFeedbackState GetState();
    void SetState(UserFeedbackState state);
    void SendFeedbackMail();
    void OpenReviewPage();

    /// <summary>
    /// 유저의 만족도를 물어보는 방식은 사용처에 따라 다를 수 있으므로
    /// 따로 뷰어를 정하지 않고,
    /// 메시지(Body)나 팝업(Popup)으로 선택해서 사용할 수 있게 Action Argument를 제공
    /// </summary>
    void AskHowIsGame(Action onPositive, Action onNegative);

    /// <summary>
    /// Positive and negative follow-up prompts; the caller picks which to ask from the AskHowIsGame
    /// result.
    /// </summary>
    void AskPositiveReview(Action onPositive, Action onNegative);
    void AskNegativeFeedback(Action onPositive, Action onNegative);
}
