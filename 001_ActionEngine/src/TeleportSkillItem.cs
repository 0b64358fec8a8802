/*
 * Teleport item button. Pressing it opens the teleport skill control. Each time that control
 * reports a use, one "teleport" item is consumed and the use is recorded and logged.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <see cref="SkillItemBase"/>의 구현으로 순간이동 스킬의 컨트롤 표시를 위한 스킬 아이템 버튼
/// </summary>
public sealed class TeleportSkillItem : SkillItemBase
{
    protected override void OnInitialize()
    {
        var control = GameScene.instance.SkillControls.Find<TeleportSkillControl>();
        control.OnUsed += OnItemUsed;
    }

    protected override void ExecuteItem()
    {
        GameScene.instance.SkillControls.Show<TeleportSkillControl>();
    }

    private void OnItemUsed()
    {
        InventoryService.ConsumeItem("teleport", 1);
        RecordManager.Incremental("usedTeleports", 1.0f);

        LogMediator.LogEvent("item", "consume", "teleport");
    }

    protected override string GetItemId()
    {
        return "teleport";
    }


    protected override bool IsAvailable()
    {
        var character = GameScene.instance.Character;
        // The item is unavailable while the character cannot take skill input or while the scene
        // is rotating. SkillItemBase then makes the button non-interactable.
        if (!character.IsSkillInputable) return false;

        if (GameScene.instance.IsRotating) return false;

        return true;
    }
}
