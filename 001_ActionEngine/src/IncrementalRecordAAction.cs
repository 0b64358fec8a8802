/*
 * Achievement action tied to the player record named by the data row's payload: Check returns the
 * record's current value as an integer minus the recorded count, clamped at zero, so a value of 7
 * against a count of 4 adds 3.
 */
using Backpack;
using UnityEngine;

public sealed class IncrementalRecordAAction : AchievementActionBase
{
	string recordId_;
    PlayerRecordService recordService_;

    protected override void OnInitialize()
    {
        recordId_ = (string)Data.payload;
        recordService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerRecordService>();

        var dataManager = Locator.Resolve<DataManager>();
        var provider = dataManager.GetProvider<RecordDataProvider>();
        if (provider.GetRecordData(recordId_) == null)
        {
        }
    }

    public override int Check(object o)
    {
        // Without a payload id nothing is ever added.
        if (recordId_ == null)
        {
            return 0;
        }
        
        int nowCount = (int)recordService_.GetState(recordId_).value;
        int increment = Mathf.Max(0, nowCount - State.count);
        return increment;
    }
}
