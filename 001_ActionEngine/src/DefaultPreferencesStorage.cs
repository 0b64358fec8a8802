/*
 * Keeps every preference block in one dictionary that is stored as a single JSON string in Unity
 * PlayerPrefs. Load parses that string back, or starts empty when it is missing or blank. Save
 * writes the JSON into PlayerPrefs, and Flush asks PlayerPrefs to persist it, so both calls are
 * needed in that order. Block access matches the file-based storage, with versions under prefixed
 * keys.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using Backpack;

public sealed class DefaultPreferencesStorage : IPreferencesStorage
{
    /// <summary>
    /// The single PlayerPrefs key that holds the whole serialized store.
    /// </summary>
    const string PREFERENCES_ID = "_PreferencesManager";

    Dictionary<string, object> store_ = new Dictionary<string, object>();

    public DefaultPreferencesStorage()
    {
    }

    public void Load()
    {
        var storeData = PlayerPrefs.GetString(PREFERENCES_ID, null);
        // A null or empty string means nothing was saved yet; the non-empty result must parse to a
        // dictionary for the cast to hold.
        if (storeData != null && storeData.Length > 0)
            store_ = (Dictionary<string, object>)Json.Deserialize(storeData);
        else
            store_.Clear();
    }

    public void Save()
    {
        // Only updates PlayerPrefs; Flush must follow for the write to persist.
        PlayerPrefs.SetString(PREFERENCES_ID, Json.Serialize(store_));
    }

    public void Flush()
    {
        PlayerPrefs.Save();
    }

    public PreferencesDataPair? GetData(string name)
    {
        var data = store_.GetDictionary(name);
        var version = store_.GetValue(GetVersionKey(name), 0);

        if (data == null)
            return null;

        return new PreferencesDataPair
        {
            data = data,
            version = version,
        };
    }

    public void SetData(string name, Dictionary<string, object> data, int version)
    {
        var versionKey = GetVersionKey(name);
        // The block and its version are written together so GetData returns them as a pair.
        store_.SetValue(name, data);
        store_.SetValue(versionKey, version);
    }

    static string GetVersionKey(string name)
    {
        return "v*?" + name;
    }
}
