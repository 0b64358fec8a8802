/*
 * Registers preference blocks by type, loads them from storage, and writes back only the changed
 * ones. The storage in use is always the file-based one. The required order is CreatePref for each
 * block, then LoadPrefs, which restores every registered block. SavePrefs moves dirty blocks and
 * their versions into storage, and Flush persists them. With the file storage, SavePrefs alone
 * does not write anything to disk.
 */
using System;
using System.Collections.Generic;
using Backpack;

// 기존의 PlayerPrefs 대체
public sealed class PreferencesManager
{
    readonly IPreferencesStorage storage_;

    /// <summary>
    /// Keeps registration order, which sets the order of restore and save.
    /// </summary>
    readonly List<IPreference> prefs_ = new List<IPreference>();
    readonly Dictionary<Type, IPreference> prefsDict_ = new Dictionary<Type, IPreference>();

    public PreferencesManager()
    {
        storage_ = CreateStorage();
    }

    IPreferencesStorage CreateStorage()
    {
        return new AndroidPreferencesStorage();
    }

    public void CreatePref<T>() where T : IPreference, new()
    {
        var pref = new T();

        prefs_.Add(pref);
        // Registering the same type twice throws, because Dictionary.Add rejects duplicate keys.
        prefsDict_.Add(typeof(T), pref);
    }

    public T GetPref<T>() where T : IPreference
    {
        IPreference t;
        // An unregistered type leaves t null, so a class type gets null back.
        prefsDict_.TryGetValue(typeof(T), out t);

        return (T)t;
    }

    public void LoadPrefs()
    {
        storage_.Load();
        RestorePreferences();
    }

    public void SavePrefs()
    {
        SavePreferences();
        storage_.Save();
    }

    public void Flush()
    {
        storage_.Flush();
    }

    void RestorePreferences()
    {
        foreach(var pref in prefs_)
        {
            var prefName = pref.GetName();
            var pair = storage_.GetData(prefName);
            // A block with no saved data is restored with version 0 and null, which gives it an
            // empty dictionary.
            if (pair.HasValue)
            {
                pref.Restore(pair.Value.version, pair.Value.data);
            }
            else
            {
                pref.Restore(0, null);
            }
        }
    }

    void SavePreferences()
    {
        foreach(var pref in prefs_)
        {
            // Unchanged blocks are skipped; their earlier storage entries stay as they are.
            if (!pref.IsDirty())
                continue;

            var prefName = pref.GetName();

            var data = new Dictionary<string, object>();
            // The current data version is stored beside the block, and Restore compares it on the
            // next load.
            var dataVersion = pref.GetDataVersion();
            pref.Save(data);

            storage_.SetData(prefName, data, dataVersion);
        }
    }
}
