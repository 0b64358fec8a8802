/*
 * Helpers for hidden levels: one opens the start popup for a hidden level, one reports whether any
 * mascot set has a pending clear reward, and a coroutine hands out each pending reward with
 * sounds, confetti and two popups in turn. The check and the coroutine walk the same set ids from
 * the mascot data, and the coroutine skips sets with nothing pending.
 */
using System.Collections;
using System.Collections.Generic;
using Backpack;
using UnityPromise;

public static class SpecialLevelHelper
{
    /// <summary>
    /// The set id becomes the hidden level's category.
    /// </summary>
    public static void OpenGameStartPopup(string setId, int level) => Popup<GameStartPopup, GameStartPopupProp>.Create()
        .SetLevelId(LevelId.HiddenLevel(setId, level))
        .Open();

    public static bool CheckSpecialLevelReward()
    {
        var dataManager = Locator.Resolve<DataManager>();
        var mascotProvider = dataManager.GetProvider<MascotDataProvider>();
        var mascotService = Locator.Resolve<PlayerStateManager>().GetService<PlayerMascotService>();
        var setIds = mascotProvider.GetSetIds();

        for (int i = 0; i < setIds.Count; i++)
        {
            if (mascotService.HavePendingClearReward(setIds[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Must run as a coroutine, since it yields on each popup until that popup closes.
    /// </summary>
    public static IEnumerator GiveSpecialLevelReward()
    {
        var dataManager = Locator.Resolve<DataManager>();
        var mascotProvider = dataManager.GetProvider<MascotDataProvider>();
        var mascotService = Locator.Resolve<PlayerStateManager>().GetService<PlayerMascotService>();
        var setIds = mascotProvider.GetSetIds();

        for (int i = 0; i < setIds.Count; i++)
        {
            var setId = setIds[i];

            if (!mascotService.HavePendingClearReward(setId))
            {
                continue;
            }

            // The reward is taken from the service before any popup is shown.
            var reward = mascotService.GivePendingClearReward(setId);
            var setName = Locale.Text("mascot_set." + setId);

            SoundPlayer.Play("Claps");
            SoundPlayer.Play("Fanfare", .7f, 1f);

            ObjectPoolParticleUtility.PlayParticleSystem("ColorPaperEffect2", TopCanvas.instance.PaperEffectPosition);

            // Pairs with the FakeUpdateCount(0, true) call after the reward popup; both run once
            // for each rewarded set.
            JewelBarController.instance.FakeUpdateCount(-reward.count);
            yield return Popup<MessagePopup, MessagePopupProp>.Create()
            .SetMessage(Locale.Format("special_level.set_clear_msg", setName))
            .AsPositive()
            .OpenAndWait();

            SoundPlayer.Play("Claps");
            yield return Popup<MoneyRewardPopup, MoneyRewardPopupProp>.Create()
            .SetMoneyType(MoneyRewardPopup.MoneyType.JEWEL)
            .SetCount(reward.count)
            .SetTitle(Locale.Text("special_level.title_reward"))
            .OpenAndWait();

            JewelBarController.instance.FakeUpdateCount(0, true);

            // Stops this set's confetti before the next set starts its own.
            ObjectPoolParticleUtility.StopParticles("ColorPaperEffect2");
        }
    }
}
