/*
 * Supplies the hidden-level list with mascot set ids in display order. RefreshSets sorts every set
 * into three groups: playable (all mascots collected, final hidden level not cleared), cleared,
 * and not yet collected. It then joins the groups in that order. It also tracks which row indices
 * have been filled since the last refresh, so each row's first fill forces a full redraw and later
 * fills can skip unchanged sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Puppy;
using SocialGaming;

public sealed class HiddenLevelAdapter : EvledorListAdapter<HiddenLevelListItem>
{
    private WorldDataManager worldDataManager_;
    private MascotDataProvider provider_;
    private PlayerMascotService mascotService_;
    private PlayerGameService gameService_;

    /// <summary>
    /// setIds_ is the joined display order. The other three lists are scratch groups rebuilt on
    /// every RefreshSets.
    /// </summary>
    private readonly List<string> setIds_ = new List<string>();
    private readonly List<string> playableSets_ = new List<string>();
    private readonly List<string> clearedSets_ = new List<string>();
    private readonly List<string> nonPlayableSets_ = new List<string>();

    /// <summary>
    /// Holds the row indices filled since the last RefreshSets. It is cleared there because a new
    /// order can put a different set at the same index.
    /// </summary>
    private readonly HashSet<int> renderedItems_ = new HashSet<int>();

    protected override void OnInitialize()
    {
        worldDataManager_ = Backpack.Locator.Resolve<WorldDataManager>();
        provider_ = Backpack.Locator.Resolve<DataManager>().GetProvider<MascotDataProvider>();

        var playerStateManager = Backpack.Locator.Resolve<PlayerStateManager>();
        mascotService_ = playerStateManager.GetService<PlayerMascotService>();
        gameService_ = playerStateManager.GetService<PlayerGameService>();

        RefreshSets();
    }

    public void RefreshSets()
    {
        setIds_.Clear();
        playableSets_.Clear();
        clearedSets_.Clear();
        nonPlayableSets_.Clear();

        var setIds = provider_.GetSetIds();
        for (var i = 0; i < setIds.Count; i++)
        {
            var setId = setIds[i];
            var mascotSetState = mascotService_.GetMascotSetState(setId);
            // A set whose mascots are not all collected goes to the last group without its level
            // state being checked.
            if (!mascotSetState.isCompleted)
            {
                nonPlayableSets_.Add(setId);
                continue;
            }

            // "Cleared" is judged by the set's last hidden level, whose number equals the extra
            // level count. For example, a count of 3 checks HiddenLevel(setId, 3).
            var extraLevelCount = worldDataManager_.GetExtraLevelCount(setId);
            var levelState = gameService_.GetLevelState(LevelId.HiddenLevel(setId, extraLevelCount));
            var isCleared = levelState.IsCompleted;
            if (isCleared)
            {
                clearedSets_.Add(setId);
            }
            else
            {
                playableSets_.Add(setId);
            }
        }

        // Final order: playable, then cleared, then not collected. Within each group, the
        // provider's order is kept.
        setIds_.AddRange(playableSets_);
        setIds_.AddRange(clearedSets_);
        setIds_.AddRange(nonPlayableSets_);

        renderedItems_.Clear();
    }

    public int FindIndex(string setId)
    {
        // Returns -1 when the set is not in the current list.
        return setIds_.IndexOf(setId);
    }

    public override int GetItemCount()
    {
        return setIds_.Count;
    }

    public override void OnFillItem(int index, HiddenLevelListItem item)
    {
        var setId = setIds_[index];
        // The first fill of an index since a refresh passes false, which turns off the item's
        // dirty check and forces a redraw. Later fills pass true, so the item skips if it already
        // shows this set.
        var isRendered = renderedItems_.Contains(index);
        item.Refresh(setId, isRendered);

        if (!isRendered)
        {
            renderedItems_.Add(index);
        }
    }
}
