/*
 * Loads free-gift wait times in minutes and a reward table with chances, reading the premium
 * reward table when the premium flag is set. The two query methods read these lists and return
 * fixed fallbacks when the lists are empty.
 */
using System.Collections.Generic;

using UnityEngine;

using Chance;


public sealed class GiftDataProvider : DataProviderBase
{
	PlayerStateManager playerStateController_;


	readonly List<int> times_min = new List<int>();
	readonly List<ChanceObject> rewardWithChances_ = new List<ChanceObject>();


	protected override void OnInitialize()
	{
		playerStateController_ = Backpack.Locator.Resolve<PlayerStateManager>();
	}


	public override void RefreshData(bool isPremiumVersion)
	{
		RefreshFreeGiftTimes();
		RefreshFreeGiftRewards(isPremiumVersion);
	}


	void RefreshFreeGiftTimes()
	{
		times_min.Clear();

		var sheet = Datasheet.GetList("FreeGiftTime");
		if (sheet == null)
			return;

		for (int i = 0; i < sheet.Count; i++)
		{
			var dic = sheet[i] as Dictionary<string, object>;
			// A row without "minutes" contributes 60.
			times_min.Add(dic.GetValue<int>("minutes", 60));
		}
	}


	void RefreshFreeGiftRewards(bool isPremiumVersion)
	{
		rewardWithChances_.Clear();

		// The premium flag picks "FreeGiftRewardTable.premium" instead of "FreeGiftRewardTable".
		// The list is not merged with the base table.
		var sheet = FindRewardTable(isPremiumVersion);
		if (sheet == null)
			return;

		for (int i = 0; i < sheet.Count; i++)
		{
			var dic = sheet[i] as Dictionary<string, object>;
			int value = dic.GetValue<int>("reward", 0);
			float chance = dic.GetValue<float>("chance", 1.0f);

			ChanceObject obj = Selector.Create(value, chance);
			rewardWithChances_.Add(obj);
		}
	}


	List<object> FindRewardTable(bool isPremiumVersion)
	{
		if (isPremiumVersion)
			return Datasheet.GetList("FreeGiftRewardTable.premium");

		return Datasheet.GetList("FreeGiftRewardTable");
	}


	/// <summary>
	/// An iteration past the last row clamps to the last entry. With times [30, 60, 120], iteration
	/// 0 gives 30 and iteration 5 gives 120. An empty table gives 60, and a negative iteration
	/// gives a negative index, which throws.
	/// </summary>
	public int GetNextFreeGiftTime_min(int iteration)
	{
		if (times_min.Count == 0)
			return 60;

		int index = Mathf.Min(times_min.Count - 1, iteration);
		return times_min[index];
	}


	/// <summary>
	/// Returns 0 when the reward table is empty or missing. Otherwise it returns the value of the
	/// entry that Selector.Select chooses.
	/// </summary>
	public int GetRandomReward()
	{
		if (rewardWithChances_.Count == 0)
			return 0;

		ChanceObject obj = Selector.Select(rewardWithChances_);
		return (int)obj.value;
	}
}
