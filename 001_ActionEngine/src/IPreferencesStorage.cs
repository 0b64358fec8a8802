/*
 * Storage of versioned data dictionaries keyed by name, with load, save and flush; GetData returns
 * a nullable pair.
 */
using System.Collections.Generic;
using UnityEngine;

public struct PreferencesDataPair
{
    public Dictionary<string, object> data;
    public int version;
}

public interface IPreferencesStorage
{
    void Load();
    void Save();
    void Flush();

    PreferencesDataPair? GetData(string name);
    void SetData(string name, Dictionary<string, object> data, int version);
}
