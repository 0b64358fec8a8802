/*
 * Inventory item for the jump skill: executing it opens JumpSkillControl, and each use that
 * control reports consumes one "jump" item, increments "usedJumps" and logs a consume event. The
 * item is available only while the character accepts skill input and the scene is not rotating.
 */
using UnityEngine;

public sealed class JumpSkillItem : SkillItemBase
{
    protected override void OnInitialize()
    {
        GameScene.instance.SkillControls.Find<JumpSkillControl>().OnUsed += OnItemUsed;
    }

    protected override void ExecuteItem()
    {
        GameScene.instance.SkillControls.Show<JumpSkillControl>();
    }

    private void OnItemUsed()
    {
        InventoryService.ConsumeItem(GetItemId(), 1);
        RecordManager.Incremental("usedJumps");
        LogMediator.LogEvent("item", "consume", GetItemId());
    }

    protected override string GetItemId()
    {
        return "jump";
    }

    protected override bool IsAvailable()
    {
        var chr = GameScene.instance.Character;

        if(!chr.IsSkillInputable)
            return false;

        if(GameScene.instance.IsRotating)
            return false;

        return true;
    }
}
