/*
 * Connects the feedback flow to the game: the state is saved as an integer in the player flag
 * service, the review page and mail go through the app config and UI helper, and each question
 * opens a positive-styled popup with OK and cancel whose callbacks are passed in unchanged. Every
 * interface member is implemented explicitly, so callers reach them only through
 * IUserFeedbackExternalHelper.
 */
using Backpack;
using DG.Tweening;
using UnityEngine;

public sealed class UserFeedbackHelper : IUserFeedbackExternalHelper
{
    private readonly PlayerFlagService flagService_;

    public UserFeedbackHelper()
    {
        // The flag service is resolved once here, so the locator must be ready before this helper
        // is built.
        flagService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerFlagService>();
    }

    /// <summary>
    /// Enum and stored integer map by plain cast, so reordering UserFeedbackState values would
    /// change what saved numbers mean.
    /// </summary>
    UserFeedbackState IUserFeedbackExternalHelper.GetState() => (UserFeedbackState)flagService_.UserFeedbackState;

    void IUserFeedbackExternalHelper.SetState(UserFeedbackState state) => flagService_.UserFeedbackState = (int)state;

    void IUserFeedbackExternalHelper.OpenReviewPage() => Application.OpenURL(GameConfig.Default.GetAppReviewLink());

    void IUserFeedbackExternalHelper.SendFeedbackMail() => UIHelper.SendFeedbackMail();

    void IUserFeedbackExternalHelper.AskHowIsGame(System.Action onPositive, System.Action onNegative)
    {
        OpenMessagePopup(
            Locale.Text("user_feedback.ask_fun_title"),
            Locale.Text("user_feedback.ask_fun_msg"),
            Locale.Text("user_feedback.ask_fun_yes"),
            Locale.Text("user_feedback.ask_fun_no"),
            onPositive,
            onNegative
        );
    }

    void IUserFeedbackExternalHelper.AskPositiveReview(System.Action onPositive, System.Action onNegative)
    {
        OpenMessagePopup(
            Locale.Text("user_feedback.ask_review_title"),
            Locale.Text("user_feedback.ask_review_msg"),
            Locale.Text("user_feedback.ask_review_yes"),
            Locale.Text("user_feedback.ask_review_no"),
            onPositive,
            onNegative
        );
    }

    void IUserFeedbackExternalHelper.AskNegativeFeedback(System.Action onPositive, System.Action onNegative)
    {
        OpenMessagePopup(
            Locale.Text("user_feedback.ask_feedback_title"),
            Locale.Text("user_feedback.ask_feedback_msg"),
            Locale.Text("user_feedback.ask_feedback_yes"),
            Locale.Text("user_feedback.ask_feedback_no"),
            onPositive,
            onNegative
        );
    }

    /// <summary>
    /// OK runs onPositive and cancel runs onNegative; a null callback is passed on as is.
    /// </summary>
    private void OpenMessagePopup(string title, string msg, string yes, string no, System.Action onPositive, System.Action onNegative)
    {
        Popup<MessagePopup, MessagePopupProp>.Create()
            .AsPositive()
            .SetTitle(title)
            .SetMessage(msg)
            .WithCancelButton()
            .SetOk(yes)
            .SetCancel(no)
            .SetOnOk(onPositive)
            .SetOnCancel(onNegative)
            .Open();
    }
}
