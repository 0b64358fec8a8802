/*
 * Keeps every preference block in one in-memory dictionary and stores it as a single file under
 * the app's persistent data path. Load replaces the dictionary with the file's contents, or
 * empties it when there is no file. Flush encodes the whole dictionary with CryptoJson and
 * overwrites the file. Save does nothing, so changes reach disk only through Flush. Each named
 * block is stored next to its version number under a derived key.
 */
using System.Collections.Generic;
using Backpack;

public sealed class AndroidPreferencesStorage : IPreferencesStorage
{
    /// <summary>
    /// Holds blocks by name, and each block's version under the key built by GetVersionKey; Load
    /// replaces this whole instance.
    /// </summary>
    Dictionary<string, object> store_ = new Dictionary<string, object>();

    public AndroidPreferencesStorage()
    {
    }

    static string GetFilePath()
    {
        return UnityEngine.Application.persistentDataPath + "/saved_game";
    }

    public void Load()
    {
        // A missing file is a first run, so the store is emptied rather than kept.
        if (!System.IO.File.Exists(GetFilePath()))
        {
            store_.Clear();
            return;
        }

        var encData = System.IO.File.ReadAllBytes(GetFilePath());
        // The cast assumes the file decodes to a string-keyed dictionary; any other result throws
        // here.
        store_ = (Dictionary<string, object>)CryptoJson.Deserialize(encData);
    }

    public void Save()
    {
        // NOP
    }

    public void Flush()
    {
        var encData = CryptoJson.Serialize(store_);
        System.IO.File.WriteAllBytes(GetFilePath(), encData);
    }

    public PreferencesDataPair? GetData(string name)
    {
        // The version is read even when the block is absent, and it falls back to 0 when no
        // version key exists.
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
        // The version lives beside the block under a prefixed key, so a block name cannot collide
        // with its own version entry.
        var versionKey = GetVersionKey(name);
        store_.SetValue(name, data);
        store_.SetValue(versionKey, version);
    }

    static string GetVersionKey(string name)
    {
        return "v*?" + name;
    }
}
