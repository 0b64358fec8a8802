/*
 * A named, versioned preference unit that saves into and restores from a string-keyed dictionary
 * and reports whether it is dirty.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IPreference
{
    string GetName();
    int GetDataVersion();

    void Save(Dictionary<string, object> prefData);
    void Restore(int version, Dictionary<string, object> prefData);
    
    /// <summary>
    /// Preferences 데이터에 변경사항이 있는지
    /// </summary>
    bool IsDirty();
}
