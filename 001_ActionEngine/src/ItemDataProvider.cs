/*
 * Builds a map from item id to its configured max count out of the "ItemData" dictionary sheet.
 * Lookups return null or 0 for ids that are not in the map.
 */
using System.Collections.Generic;

public sealed class ItemData
{
	public string id;
	public int maxCount;


	/// <summary>
	/// maxCount becomes 0 when the row has no "max_count".
	/// </summary>
	public static ItemData FromDictionary(string id, Dictionary<string, object> dict)
	{
		return new ItemData
		{
			id = id,
			maxCount = dict.GetValue<int>("max_count", 0),
		};
	}
}


public sealed class ItemDataProvider : DataProviderBase
{
	readonly Dictionary<string, ItemData> items_ = new Dictionary<string, ItemData>();


	public override void RefreshData(bool isPremiumVersion)
	{
		items_.Clear();

		var dic = Datasheet.GetDictionary("ItemData");
		foreach (var kvp in dic)
		{
			string key = kvp.Key;
			var value = kvp.Value as Dictionary<string, object>;
			ItemData itemData = ItemData.FromDictionary(key, value);

			items_.Add(key, itemData);
		}
	}


	public ItemData GetItemData(string id)
	{
		ItemData item = null;
		items_.TryGetValue(id, out item);
		return item;
	}


	/// <summary>
	/// An unknown id returns 0, the same value as an item configured with max_count 0, so callers
	/// cannot tell the two cases apart from the result.
	/// </summary>
	public int GetItemMaxCount(string id)
	{
		var item = GetItemData(id);
		if (item == null)
			return 0;

		return item.maxCount;
	}
}
