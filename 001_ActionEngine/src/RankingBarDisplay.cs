/*
 * Displays one ranking row: rank, name, score and profile picture, with heart and invite buttons.
 * SetRank both writes the number and picks one of three style sets (first place, second or third,
 * everyone else) that color and size the texts and swap the profile frame. Button clicks go to
 * callbacks set from outside, and each callback receives this row so one handler can serve many
 * rows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランキング行の表示を担当するコンポーネント。
/// </summary>
public class RankingBarDisplay : MonoBehaviour
{
    [SerializeField] private Text rankText;
    [SerializeField] private Text nameText;
    [SerializeField] private Text scoreText;
    [SerializeField] private EvledorButton heartButton;
    [SerializeField] private EvledorButton inviteButton;
    [SerializeField] private EvledorProfileImage profileImage;
    [SerializeField] private Image profileFrame;
    [SerializeField] private GameObject selectionBackground;

    /// <summary>
    /// Each style set supplies the font color, three font sizes and a frame sprite.
    /// </summary>
    [SerializeField, Header("Styles")] private RankingBarStyles first;
    [SerializeField] private RankingBarStyles secondOrThird;
    [SerializeField] private RankingBarStyles other;

    private Action<RankingBarDisplay> onHeartClick_;
    private Action<RankingBarDisplay> onInviteClick_;

    private void Awake()
    {
        // The handlers forward to callbacks that may be set later through SetOnHeartClick and
        // SetOnInviteClick.
        heartButton.SetClickHandler(OnHeartClick);
        inviteButton.SetClickHandler(OnInviteClick);
    }

    /// <summary>
    /// 順位を設定する。
    /// </summary>
    /// <param name="rank">順位（1始まり）。</param>
    public void SetRank(int rank)
    {
        rankText.text = rank.ToString();
        // Only 1 gets the first style and only 2 or 3 the second. Every other value, including 0
        // or a negative number, gets the default style.
        if (rank == 1)
        {
            ApplyStyles(first);
        }
        else if (rank == 2 || rank == 3)
        {
            ApplyStyles(secondOrThird);
        }
        else
        {
            ApplyStyles(other);
        }
    }

    private void ApplyStyles(RankingBarStyles styles)
    {
        // One font color is shared by all three texts, while each text gets its own size.
        rankText.color = styles.fontColor;
        nameText.color = styles.fontColor;
        scoreText.color = styles.fontColor;
        rankText.fontSize = styles.rankFontSize;
        nameText.fontSize = styles.nameFontSize;
        scoreText.fontSize = styles.scoreFontSize;
        profileFrame.sprite = styles.frameSpr;
    }

    /// <summary>
    /// 順位の表示/非表示を切り替える。
    /// </summary>
    public void SetRankVisible(bool visible)
    {
        rankText.gameObject.SetActive(visible);
    }

    /// <summary>
    /// 名前を設定する。7文字を超える場合は切り詰める。
    /// </summary>
    /// <param name="name">プレイヤー名。</param>
    public void SetName(string name)
    {
        string displayName = name;
        // Names longer than 7 characters are cut to 7 and given "..." on the end. For example,
        // "Alexander" becomes "Alexand...". A name of exactly 7 characters is kept as is.
        if (displayName.Length > 7)
        {
            displayName = displayName.Substring(0, 7) + "...";
        }

        nameText.text = displayName;
    }

    /// <summary>
    /// スコア（ステージ数）を設定する。
    /// </summary>
    /// <param name="score">スコア。</param>
    public void SetScore(int score)
    {
        scoreText.text = score.ToString();
    }

    /// <summary>
    /// 選択状態を設定する。
    /// </summary>
    /// <param name="active">選択中ならtrue。</param>
    public void SetSelectionActive(bool active)
    {
        selectionBackground.SetActive(active);
    }

    /// <summary>
    /// ハートボタンの表示/非表示を設定する。
    /// </summary>
    /// <param name="visible">表示する場合はtrue。</param>
    public void SetHeartButtonVisible(bool visible)
    {
        heartButton.gameObject.SetActive(visible);
    }

    /// <summary>
    /// インビテーションボタンの表示/非表示を設定する。
    /// </summary>
    /// <param name="visible">表示する場合はtrue。</param>
    public void SetInviteButtonVisible(bool visible)
    {
        inviteButton.gameObject.SetActive(visible);
    }

    /// <summary>
    /// ハートボタンクリック時のコールバックを設定する。
    /// </summary>
    /// <param name="onClick">クリック時に呼ばれるコールバック。</param>
    public void SetOnHeartClick(Action<RankingBarDisplay> onClick)
    {
        // Replaces any earlier callback. Passing null turns the heart click into a no-op.
        onHeartClick_ = onClick;
    }

    /// <summary>
    /// インビテーションボタンのクリック時に呼ばれるコールバック。
    /// </summary>
    /// <param name="onClick">コールバック。</param>
    public void SetOnInviteClick(Action<RankingBarDisplay> onClick)
    {
        onInviteClick_ = onClick;
    }

    private void OnHeartClick()
    {
        // Passes this row so the caller can tell which row was clicked.
        onHeartClick_?.Invoke(this);
    }

    private void OnInviteClick()
    {
        onInviteClick_?.Invoke(this);
    }

    /// <summary>
    /// プロフィール画像を設定する。
    /// </summary>
    /// <param name="url">プロフィール画像のURL。</param>
    public void SetProfileImage(string url)
    {
        // The URL goes to the profile image with the same true flag GateLockDisplay uses.
        profileImage.SetImage(url, true);
    }
}
