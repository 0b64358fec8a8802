/*
 * Draws one row of the hidden-level list for a mascot set: title, progress status, up to five
 * level buttons and up to five mascot models, plus background sprites chosen by whether the set is
 * collected and whether its last hidden level is cleared. OnInitialize clones the button and
 * mascot templates until there are five of each and wires each button's click to its level number.
 * Refresh reads the mascot, inventory and level state for a set and redraws everything, unless
 * dirty checking is on and the same set is already shown.
 */
using Puppy;
using UnityEngine;
using UnityEngine.UI;

public sealed class HiddenLevelListItem : EvledorListItem
{
    /// <summary>
    /// Caps both buttons and mascots. Levels or mascots beyond the fifth are not shown.
    /// </summary>
    private const int MAX_MASCOT_COUNT = 5;

    [SerializeField] private Text titleText;
    [SerializeField] private Text statusText;
    [SerializeField] private Image iconImg;
    [SerializeField] private Image topImg;
    [SerializeField] private Image bottomImg;
    [SerializeField] private GameObject buttonSrc;
    [SerializeField] private GameObject mascotSrc;

    [SerializeField, Header("Resources")] private Sprite iconInactiveSpr;
    [SerializeField] private Sprite iconActiveSpr;
    [SerializeField] private Sprite topPlayableSpr;
    [SerializeField] private Sprite topClearedSpr;
    [SerializeField] private Sprite topNonPlayableSpr;
    [SerializeField] private Sprite bottomPlayableSpr;
    [SerializeField] private Sprite bottomClearedSpr;
    [SerializeField] private Sprite bottomNonPlayableSpr;

    /// <summary>
    /// The set last fully drawn. It is used for the dirty check and by button clicks.
    /// </summary>
    private string setId_;

    private WorldDataManager worldDataManager_;
    private MascotDataProvider mascotProvider_;
    private PlayerMascotService mascotService_;
    private PlayerInventoryService inventoryService_;
    private PlayerGameService gameService_;

    private readonly HiddenLevelButton[] buttons_ = new HiddenLevelButton[MAX_MASCOT_COUNT];
    private readonly HiddenLevelMascot[] mascots_ = new HiddenLevelMascot[MAX_MASCOT_COUNT];

    protected override void OnInitialize()
    {
        worldDataManager_ = Backpack.Locator.Resolve<WorldDataManager>();
        mascotProvider_ = Backpack.Locator.Resolve<DataManager>().GetProvider<MascotDataProvider>();

        var playerStateManager = Backpack.Locator.Resolve<PlayerStateManager>();
        mascotService_ = playerStateManager.GetService<PlayerMascotService>();
        inventoryService_ = playerStateManager.GetService<PlayerInventoryService>();
        gameService_ = playerStateManager.GetService<PlayerGameService>();

        CreateButtons();
        CreateMascots();

        for (var i = 0; i < buttons_.Length; i++)
        {
            // Copied because a for loop shares one variable across iterations. Without the copy,
            // every handler would see the final value of 5.
            int _i = i;
            buttons_[i].OnClick += () => OnButtonClick(_i);
        }
    }

    private void CreateButtons()
    {
        // Slot 0 is the template itself. Slots 1 to 4 are clones placed after it under the same
        // parent.
        buttons_[0] = buttonSrc.GetComponent<HiddenLevelButton>();
        for (var i = 1; i < MAX_MASCOT_COUNT; i++)
        {
            var clone = Instantiate(buttonSrc);
            clone.transform.SetParent(buttonSrc.transform.parent);
            clone.transform.SetAsLastSibling();
            buttons_[i] = clone.GetComponent<HiddenLevelButton>();
        }
    }

    private void CreateMascots()
    {
        // Same cloning scheme as the buttons: the template fills slot 0.
        mascots_[0] = mascotSrc.GetComponent<HiddenLevelMascot>();
        for (var i = 1; i < MAX_MASCOT_COUNT; i++)
        {
            var clone = Instantiate(mascotSrc);
            clone.transform.SetParent(mascotSrc.transform.parent);
            clone.transform.SetAsLastSibling();
            mascots_[i] = clone.GetComponent<HiddenLevelMascot>();
        }
    }

    public void Refresh(string setId, bool dirtyCheck = true)
    {
        // Refresh only skips when dirty checking is on and the same set is shown. The adapter
        // passes false on an index's first fill to force a redraw.
        if (dirtyCheck && setId_ == setId)
        {
            return;
        }

        // データを抽出
        var mascotIds = mascotProvider_.GetMascotSet(setId);
        var mascotSetState = mascotService_.GetMascotSetState(setId);
        var isCollected = mascotSetState.isCompleted;

        // As in the adapter, cleared means the level numbered by the extra level count, the set's
        // last hidden level, is completed.
        var extraLevelCount = worldDataManager_.GetExtraLevelCount(setId);
        var levelState = gameService_.GetLevelState(LevelId.HiddenLevel(setId, extraLevelCount));
        var isCleared = levelState.IsCompleted;

        var mascotsCount = mascotIds.Count;
        var ownedMascotsCount = inventoryService_.GetOwnedSetMascotCount(setId);
        var title = Locale.Text($"mascot_set.{setId}");
        string status = string.Empty;
        // Priority is cleared, then collected, then a count. For example, 3 of 5 mascots owned
        // shows "3/5".
        if (isCleared)
        {
            // 特殊ステージクリア済み
            status = Locale.Text($"special_level.status_cleared");
        }
        else if (isCollected)
        {
            // 特殊ステージの開放条件を満たしている
            status = Locale.Text($"special_level.status_collected");
        }
        else
        {
            // 特殊ステージの開放条件を満たしていない
            status = $"{ownedMascotsCount}/{mascotsCount}";
        }

        titleText.text = title;
        statusText.text = status;

        // ボタンを更新
        for (var i = 0; i < buttons_.Length; i++)
        {
            var button = buttons_[i];
            // With 3 extra levels, buttons 0 to 2 are shown as levels 1 to 3 and buttons 3 and 4
            // are hidden.
            var buttonActive = extraLevelCount > i;
            button.gameObject.SetActive(buttonActive);
            if (!buttonActive)
            {
                continue;
            }

            var levelNum = i + 1;
            button.SetText(levelNum.ToString());

            // Until the set is collected, every shown button is INACTIVE, whatever its level's
            // state.
            if (!isCollected)
            {
                button.SetState(HiddenLevelButton.State.INACTIVE);
            }
            else
            {
                var buttonLevelState = gameService_.GetLevelState(LevelId.HiddenLevel(setId, levelNum));
                // COMPLETE is checked before IsOpenOrCompleted, so a completed level is never
                // shown as merely OPEN.
                if (buttonLevelState.IsCompleted)
                {
                    button.SetState(HiddenLevelButton.State.COMPLETE);
                }
                else if (buttonLevelState.IsOpenOrCompleted)
                {
                    button.SetState(HiddenLevelButton.State.OPEN);
                }
                else
                {
                    button.SetState(HiddenLevelButton.State.CLOSED);
                }
            }
        }

        // マスコットを更新
        for (var i = 0; i < mascots_.Length; i++)
        {
            var mascot = mascots_[i];
            // Mascot slots beyond the set's size are hidden. Owned mascots get the active look.
            var mascotActive = mascotIds.Count > i;
            mascot.gameObject.SetActive(mascotActive);
            if (!mascotActive)
            {
                continue;
            }

            var mascotId = mascotIds[i];
            var resource = mascotProvider_.GetResource(mascotId);
            var isOwned = inventoryService_.IsOwnedMascot_Unsafe(mascotId);
            mascot.SetModel(resource.displayMesh, resource.position, resource.rotation, resource.scale);
            mascot.SetActive(isOwned);
        }

        iconImg.sprite = isCollected ? iconActiveSpr : iconInactiveSpr;

        // A set that is not collected always uses the non-playable sprites. Otherwise the cleared
        // state picks between the cleared and playable pair.
        if (!isCollected)
        {
            // 解放条件を満たしていない
            topImg.sprite = topNonPlayableSpr;
            bottomImg.sprite = bottomNonPlayableSpr;
        }
        else
        {
            // 解放条件を満たしている

            topImg.sprite = isCleared ? topClearedSpr : topPlayableSpr;
            bottomImg.sprite = isCleared ? bottomClearedSpr : bottomPlayableSpr;
        }

        // Set last, so the dirty check matches only after a complete redraw.
        setId_ = setId;
    }

    private void OnButtonClick(int idx)
    {
        var levelNum = idx + 1;
        // Uses the set from the last Refresh and the clicked slot plus one. For example, slot 0
        // opens level 1.
        SpecialLevelHelper.OpenGameStartPopup(setId_, levelNum);
    }
}
