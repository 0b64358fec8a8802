/*
 * Shows a friends leaderboard for one level in a fixed set of ranking bars and lets the signed-in
 * user send hearts or invites. UpdateLeaderboard resets the bars, switches between the login
 * notice and the send-all button, and starts a coroutine that loads recently-hearted ids and then
 * the level's scores. The fetched items are reordered so the user's own row stays visible, and
 * then written into the bars. Bars left over become invite rows. Heart sends update the shared
 * heartUnavailableIds_ list and the send-all button state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityPromise;
using TinyJSON;
using SocialGaming;

public sealed class Leaderboard : MonoBehaviour
{
    [SerializeField]
    private RankingBarDisplay[] rankingBars;

    [SerializeField]
    private SpinnerAction spinner;

    [SerializeField]
    private EvledorButton sendAllButton;

    [Header("Before login")]
    [SerializeField]
    private GameObject loginNotice;

    [SerializeField]
    private EvledorButton loginButton;

    /// <summary>
    /// Cached in UpdateLeaderboard; used to highlight the user's own row, to keep it visible and to
    /// block hearts to self.
    /// </summary>
    private string userGameId_;
    private Coroutine rankingCoroutine_;
    private IGamingBridge gamingBridge_;
    private SocialGamingMediator socialGamingMediator_;
    /// <summary>
    /// Remembered so an auth status change can rebuild the same level's board.
    /// </summary>
    private LevelId? lastLevelId_;

    /// <summary>
    /// Rows currently shown, in bar order: items_[i] fills rankingBars[i] for every filled bar.
    /// </summary>
    private readonly List<LeaderboardItem> items_ = new List<LeaderboardItem>();
    /// <summary>
    /// Ids that already received a heart recently; refilled on each fetch and extended after a
    /// single heart send.
    /// </summary>
    private readonly List<string> heartUnavailableIds_ = new List<string>();
    /// <summary>
    /// Reused buffer of target ids for the send-all request.
    /// </summary>
    private readonly List<string> heartIds_ = new List<string>();

    private void Awake()
    {
        gamingBridge_ = Backpack.Locator.Resolve<IGamingBridge>();
        socialGamingMediator_ = Backpack.Locator.Resolve<SocialGamingMediator>();
        sendAllButton.SetClickHandler(OnSendAllClick);

        // Stays disabled until a fetch finds at least one row that can receive a heart.
        sendAllButton.SetInteractable(false);
        loginButton.SetClickHandler(OnLoginClick);
    }

    private void OnEnable()
    {
        gamingBridge_.OnAuthStatusChanged += OnAuthStatusChanged;
    }

    private void OnDisable()
    {
        gamingBridge_.OnAuthStatusChanged -= OnAuthStatusChanged;

        // Stops an in-flight fetch so its callbacks do not update bars while the object is
        // disabled.
        if (rankingCoroutine_ != null) {
            Co.Stop(rankingCoroutine_);
            rankingCoroutine_ = null;
        }
    }

    private void OnAuthStatusChanged()
    {
        // Before the first UpdateLeaderboard call there is no level to reload, so auth changes are
        // ignored.
        if (!lastLevelId_.HasValue) {
            return;
        }

        UpdateLeaderboard(lastLevelId_.Value);
    }

    public void UpdateLeaderboard(LevelId levelId)
    {
        lastLevelId_ = levelId;
        // Read before the bars are filled, because the user id decides selection and heart
        // visibility.
        userGameId_ = gamingBridge_.GetUserGameId();

        HideAllRankingBars();
        UpdateLoginNotice();
        UpdateRankings(levelId);
    }

    private void UpdateLoginNotice()
    {
        var isLoggedIn = gamingBridge_.IsAuthorized();
        loginNotice.SetActive(!isLoggedIn);
        loginButton.gameObject.SetActive(!isLoggedIn);
        sendAllButton.gameObject.SetActive(isLoggedIn);
    }

    private void UpdateRankings(LevelId levelId)
    {
        // Only one fetch runs at a time; a new request cancels the previous one.
        if (rankingCoroutine_ != null) {
            StopCoroutine(rankingCoroutine_);
            rankingCoroutine_ = null;
        }

        // When not signed in, no scores are fetched: UpdateItems(null) leaves items_ empty, so
        // every bar becomes an invite row.
        if (!gamingBridge_.IsAuthorized()) {
            spinner.Hide(null);
            UpdateItems(null);
            return;
        }

        rankingCoroutine_ = StartCoroutine(FetchFriendScores(levelId));
    }

    private IEnumerator FetchFriendScores(LevelId levelId)
    {
        // The spinner stays up until both requests finish, and is hidden after the scores arrive.
        spinner.Show();
        yield return Co.WaitForUnscaledSeconds(0.15f);

        // Recently-hearted ids are loaded before the scores so IsHeartSendableItem sees them when
        // the bars are built; this step is limited to 3 seconds.
        yield return gamingBridge_.GetRecentlySentIds("heart")
            .Then(x => {
                heartUnavailableIds_.Clear();
                if (x != null) {
                    heartUnavailableIds_.AddRange(x);
                }
            })
            .WithTimeout(3.0f)
            .RunAsCoroutine();

        yield return socialGamingMediator_.GetScoresWithLocalScore(levelId)
            .Then(x => {
                // Scores from the mediator are turned into leaderboard rows and then pass through
                // MakeUserVisible and into the bars.
                var factory = new LeaderboardItemFactory(gamingBridge_);
                UpdateItems(factory.MakeLeaderboardItems(x));
            })
            .RunAsCoroutine();

        if (spinner != null) {
            spinner.Hide(null);
        }
    }

    private void UpdateItems(List<LeaderboardItem> items)
    {
        if (this.gameObject == null) {
            return;
        }

        items_.Clear();
        if (items != null) {
            // A null list, the signed-out case, leaves items_ empty.
            items_.AddRange(MakeUserVisible(items));
        }

        UpdateRankingBars();

        // Runs after items_ is rebuilt, because it checks the new rows.
        UpdateSendToAll();
    }

    public void HideAllRankingBars()
    {
        for (int i = 0; i < rankingBars.Length; ++i) {
            rankingBars[i].gameObject.SetActive(false);
        }
        // Send-all is also disabled here and is enabled again only by UpdateSendToAll.
        sendAllButton.SetInteractable(false);
    }

    private void UpdateRankingBars()
    {
        // Example: 5 bars and 2 items gives itemCount 2; bars 0 and 1 show scores and bars 2 to 4
        // become invite rows.
        var itemCount = Mathf.Min(rankingBars.Length, items_.Count);

        // Create invitable ranking bars
        for (int i = itemCount; i < rankingBars.Length; ++i) {
            var bar = rankingBars[i];
            bar.SetName(Locale.Text("leaderboard.invitable_friend"));
            // The rank is hidden on invite rows, so this value is never shown.
            bar.SetRank(99);
            bar.SetRankVisible(false);
            bar.SetSelectionActive(false);
            bar.SetHeartButtonVisible(false);
            bar.SetInviteButtonVisible(true);
            bar.SetScore(0);
            bar.SetProfileImage(null);
            bar.SetOnInviteClick(OnInviteClick);
            rankingBars[i].gameObject.SetActive(true);
        }

        // Fill ranking bars
        for (int i = 0; i < itemCount; ++i) {
            var item = items_[i];
            var bar = rankingBars[i];
            // A null user id never matches, so no row is selected when the id is unknown.
            var isSelf = (userGameId_ != null && item.gameId == userGameId_);

            bar.SetName(item.name != null ? item.name : item.gameId);
            bar.SetRank(item.rank);
            bar.SetRankVisible(true);
            bar.SetSelectionActive(isSelf);
            // The heart button is hidden for the user's own row and for ids hearted recently.
            bar.SetHeartButtonVisible(IsHeartSendableItem(item));
            bar.SetInviteButtonVisible(false);
            bar.SetScore(item.score);
            bar.SetProfileImage(item.imageUrl);
            // The handler receives the bar, and OnHeartClick maps it back to items_ by its index.
            bar.SetOnHeartClick(OnHeartClick);
            rankingBars[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shared by the bar setup, the send-all check and the send-all target list, so all three agree
    /// on who can get a heart.
    /// </summary>
    private bool IsHeartSendableItem(LeaderboardItem item)
    {
        // NOTE:
        // Disable heart to the player itself
        if (item.gameId == userGameId_) {
            return false;
        }

        // Disable heart in the period
        if (heartUnavailableIds_.Contains(item.gameId)) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Cuts the list to the number of bars and, if the user's row would fall past the last bar,
    /// puts it in the last slot. Example: 5 bars, 8 items, user at index 6 gives items 0, 1, 2, 3,
    /// 6. With a null user id the list is returned untouched, and UpdateRankingBars still limits it
    /// to the bar count.
    /// </summary>
    private List<LeaderboardItem> MakeUserVisible(List<LeaderboardItem> items)
    {
        // Swap last item and userItem if user is invisible
        if (userGameId_ == null) {
            return items;
        }

        List<LeaderboardItem> result = new List<LeaderboardItem>();
        LeaderboardItem userItem = null;

        // Get user item
        for (int i = 0; i < items.Count; ++i) {
            // Only the first row with the user's id is used.
            if (items[i].gameId == userGameId_) {
                userItem = items[i];
                break;
            }
        }

        int itemCount = Mathf.Min(rankingBars.Length, items.Count);
        bool is_user_visible = false;
        for (int i = 0; i < itemCount; ++i) {
            var item = items[i];
            if (item.gameId == userGameId_) {
                is_user_visible = true;
            }
            result.Add(item);
        }
        // A user who is absent from the list adds nothing; the list stays cut to the bar count.
        if (userItem != null && !is_user_visible) {
            result.RemoveAt(result.Count - 1);
            result.Add(userItem);
        }
        return result;
    }

    private void UpdateSendToAll()
    {
        // The button is enabled only when at least one shown row passes IsHeartSendableItem.
        var existSendableItems = items_.FindIndex(x => IsHeartSendableItem(x)) >= 0;
        sendAllButton.SetInteractable(existSendableItems, true);
    }

    private void OnHeartClick(RankingBarDisplay rankingBar)
    {
        // Valid because heart buttons are shown only on filled bars, whose index equals their row
        // index in items_.
        var rankingIndex = rankingBars.IndexOf(rankingBar);
        var item = items_[rankingIndex];

        gamingBridge_.SendHeart(new List<string> { item.gameId })
            .Then(success => {
                if (!success) {
                    return;
                }
                UIHelper.OpenPositiveMessage("inbox_popup.send_heart_complete");

                // On success the row is blocked locally without a refetch, and send-all is
                // rechecked in case this was the last target.
                rankingBar.SetHeartButtonVisible(false);
                // Keeps this id blocked until the next fetch replaces the list.
                heartUnavailableIds_.Add(item.gameId);
                UpdateSendToAll();
            })
            .WithSpinner()
            .HandleErrorMessages()
            .Run();
    }

    private void OnInviteClick(RankingBarDisplay rankingBar)
    {
        FBHelper.AppInvite();
    }

    private void OnSendAllClick()
    {
        // Targets are rebuilt from the current rows using the same rule as the heart buttons.
        heartIds_.Clear();

        for (int i = 0; i < items_.Count; ++i) {
            var item = items_[i];
            if (!IsHeartSendableItem(item)) {
                continue;
            }
            heartIds_.Add(item.gameId);
        }

        // With no targets, no request is sent.
        if (heartIds_.Count <= 0) {
            return;
        }

        gamingBridge_.SendHeart(heartIds_)
            .Then(success => {
                if (!success) {
                    return;
                }
                UIHelper.OpenPositiveMessage("inbox_popup.send_heart_complete");

                // On success every heart button is hidden; the ids are not added to
                // heartUnavailableIds_, and the next fetch reloads that list.
                for (int i = 0; i < rankingBars.Length; ++i) {
                    rankingBars[i].SetHeartButtonVisible(false);
                }
                sendAllButton.SetInteractable(false, true);
            })
            .WithSpinner()
            .HandleErrorMessages()
            .Run();
    }

    /// <summary>
    /// A successful login raises OnAuthStatusChanged, which rebuilds the board for the last level.
    /// </summary>
    private void OnLoginClick()
    {
        socialGamingMediator_.Authorize()
            .WithSpinner()
            .HandleErrorMessages()
            .Run();
    }
}

/// <summary>
/// Serializable group of font and frame settings for a ranking bar.
/// </summary>
[System.Serializable]
public sealed class RankingBarStyles
{
    public Color fontColor;
    public int rankFontSize;
    public int nameFontSize;
    public int scoreFontSize;
    public Sprite frameSpr;
}
