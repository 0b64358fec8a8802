/*
 * Fills the record list with one row per record data item. Each row is titled by the localized key
 * record.<id>_name, and its content is formatted from the item's display format and the player's
 * stored value and tag for that id.
 */
using UnityEngine;

public sealed class RecordListAdapter : EvledorListAdapter<RecordListItem>
{
    RecordDataProvider provider_;
    PlayerRecordService recordService_;
    
    protected override void OnInitialize()
    {
        provider_ = Backpack.Locator.Resolve<DataManager>().GetProvider<RecordDataProvider>();
        recordService_ = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerRecordService>();
    }
    
    public override int GetItemCount()
    {
        var items = provider_.Items;
        return items.Count;
    }

    public override void OnFillItem(int index, RecordListItem item)
    {
        // Rows index straight into provider.Items, matching the count from GetItemCount.
        var data = provider_.Items[index];
        var state = recordService_.GetState(data.id);
        var title = Locale.Text($"record.{data.id}_name");
        var content = RecordDisplayFormat.Format(data.display, state.value, state.tag);
        item.SetTitle(title);
        item.SetContent(content);
    }
}
