/*
 * Builds the mascot catalogue from the "Mascots" list sheet and keeps only rows whose
 * MascotResource loads from Resources at "Mascots/<type>/<id>". Each kept mascot goes into the
 * ordered id list, the resource map and the data map. Mascots with a non-empty set are also
 * grouped by set id. Index-based getters go through the id list, so an index follows the sheet
 * order of the mascots that loaded.
 */
using System.Collections.Generic;


public sealed class MascotData
{
    public string id;
    public string set;
}


public sealed class MascotDataProvider : DataProviderBase
{
    public const string DEFAULT_MASCOT = "max";

    readonly List<string> ids_ = new List<string>();
    readonly List<string> setIds_ = new List<string>();

    readonly Dictionary<string, MascotData> mascotDatas_ = new Dictionary<string, MascotData>();
    readonly Dictionary<string, List<string>> mascotSets_ = new Dictionary<string, List<string>>(); // key is set id and value is mascot instance ids in the same set
    readonly Dictionary<string, MascotResource> resources_ = new Dictionary<string, MascotResource>();


    public override void RefreshData(bool isPremiumVersion)
    {
        var list = Datasheet.GetList("Mascots");

        ids_.Clear();
        setIds_.Clear();
        mascotDatas_.Clear();
        mascotSets_.Clear();
        resources_.Clear();

        for (int i = 0; i < list.Count; i++)
        {
            var dict = list[i] as Dictionary<string, object>;
            string id = dict.GetValue<string>("id", null);
            // A row without a type loads from "Mascots/dog/<id>".
            string type = dict.GetValue<string>("type", "dog");
            string set = dict.GetValue<string>("set", null);

            var res = UnityEngine.Resources.Load<MascotResource>("Mascots/" + type + "/" + id);
            // A row whose resource is missing is dropped before any collection is touched, so set
            // groups only list mascots that loaded.
            if (res == null) continue;

            if (set != null && set.Length > 0)
            {
                var setIds = mascotSets_.GetOrCreate(set);
                setIds.Add(id);

                // setIds_ keeps set ids in first-seen order without repeats.
                if (!setIds_.Contains(set))
                    setIds_.Add(set);
            }

            var mdata = new MascotData();
            mdata.id = id;
            // An empty set string is stored as null, the same as a missing one.
            mdata.set = set != null && set.Length > 0 ? set : null;

            ids_.Add(id);
            // Add throws ArgumentException if two loaded rows share an id.
            resources_.Add(id, res);
            mascotDatas_.Add(id, mdata);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that was not loaded.
    /// </summary>
    public MascotResource GetResource(string id)
    {
        return resources_[id];
    }
    public MascotResource GetResourceByIndex(int idx)
    {
        string id = ids_[idx];
        return GetResource(id);
    }
    public MascotData GetDataByIndex(int idx)
    {
        string id = ids_[idx];
        return GetData(id);
    }
    public MascotData GetData(string id)
    {
        return mascotDatas_[id];
    }
    /// <summary>
    /// Returns null for an unknown set id. Otherwise it returns the live internal list.
    /// </summary>
    public List<string> GetMascotSet(string setId)
    {
        List<string> arr = null;
        mascotSets_.TryGetValue(setId, out arr);
        return arr;
    }
    /// <summary>
    /// Returns -1 when the id was not loaded.
    /// </summary>
    public int FindIndex(string id)
    {
        return ids_.IndexOf(id);
    }
    public List<string> GetSetIds()
    {
        return setIds_;
    }
    public List<string> GetMascotIds()
    {
        return ids_;
    }
    public int GetAllMascotCount()
    {
        return ids_.Count;
    }
}
