/*
 * Vertical jump item button. Pressing it opens the vertical jump control. Each use that control
 * reports consumes one "vjump" item and is recorded and logged.
 */
using UnityEngine;

public sealed class VJumpSkillItem : SkillItemBase
{
    protected override void OnInitialize()
    {
        var control = GameScene.instance.SkillControls.Find<VJumpSkillControl>();
        control.OnUsed += OnItemUsed;
    }

    protected override void ExecuteItem()
    {
        GameScene.instance.SkillControls.Show<VJumpSkillControl>();
    }


    private void OnItemUsed()
    {
        InventoryService.ConsumeItem("vjump", 1);
        RecordManager.Incremental("usedVJumps", 1.0f);

        LogMediator.LogEvent("item", "consume", "vjump");
    }

    protected override string GetItemId()
    {
        return "vjump";
    }

    protected override bool IsAvailable()
    {
        var character = GameScene.instance.Character;
        // The item is also unavailable while a vertical jump is already running, so a second item
        // cannot be spent mid-flight.
        if (!character.IsSkillInputable ||
            character.IsVJumping)
            return false;

        if (GameScene.instance.IsRotating) return false;

        return true;
    }
}
