/*
 * Reads record definitions from the "RecordData" dictionary sheet and drops social-only records
 * when social gaming is off. The remaining records go into an ordered list and an id lookup. Both
 * collections are cleared first, so a missing sheet leaves them empty.
 */
using System.Collections.Generic;


public class RecordData
{
	public string id;
	public string type;
	public string display;
	public bool isSocialOnly;
}


public sealed class RecordDataProvider : DataProviderBase
{
	readonly List<RecordData> items_ = new List<RecordData>();
	readonly Dictionary<string, RecordData> itemsDict_ = new Dictionary<string, RecordData>();


	public List<RecordData> Items
	{
		get { return items_; }
	}


	public override void RefreshData(bool isPremiumVersion)
	{
		items_.Clear();
		itemsDict_.Clear();

		var sheet = Datasheet.GetDictionary("RecordData");
		if (sheet == null)
			return;

		foreach (var kvp in sheet)
		{
			var data = kvp.Value as Dictionary<string, object>;
			// A missing "type" or "display" becomes null, and a missing "isSocialOnly" becomes
			// false.
			RecordData record = new RecordData()
			{
				id = kvp.Key,
				type = data.GetValue<string>("type", null),
				display = data.GetValue<string>("display", null),
				isSocialOnly = data.GetValue<bool>("isSocialOnly", false),
			};

			if (!IsSupported(record))
				continue;

			items_.Add(record);
			// Add throws ArgumentException if the id is already present.
			itemsDict_.Add(kvp.Key, record);
		}
	}


    /// <summary>
    /// Non-social-only records always pass. Social-only records need
    /// GameConfig.Default.features.useSocialGaming to be true.
    /// </summary>
    static bool IsSupported(RecordData recordData)
    {
        if (!recordData.isSocialOnly)
            return true; // default is supported

        bool isSocialGamingSupported = GameConfig.Default.features.useSocialGaming;
        if (!isSocialGamingSupported)
            return false;

        return true;
    }


    // What I need
    // -------------------------------------------------------------------------
    public RecordData GetRecordData(string id)
	{
		// Returns null for an unknown id or for a record that was filtered out as unsupported.
		RecordData data = null;
		itemsDict_.TryGetValue(id, out data);
		return data;
	}
}
