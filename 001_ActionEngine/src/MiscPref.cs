/*
 * Named preference block for assorted key-value settings. Each typed getter reads one key through
 * the base class and returns the given default when the key is absent, and SetValue writes any
 * value and marks the block as changed so the next save includes it.
 */
using System.Collections.Generic;

public sealed class MiscPref : PreferenceBase
{
    public override string GetName()
    {
        // This name is the storage key for the whole block; changing it orphans saved values.
        return "MiscPref";
    }

    public void SetValue(string key, object value)
    {
        SetDataValue(key, value);
        MarkDirty();
    }

    public Dictionary<string, object> GetDictionaryValue(string key, Dictionary<string, object> defValue)
    {
        return GetDataValue(key, defValue);
    }

    public List<object> GetListValue(string key, List<object> defValue)
    {
        return GetDataValue(key, defValue);
    }

    public int GetIntValue(string key, int defValue)
    {
        return GetDataValue(key, defValue);
    }

    public string GetStringValue(string key, string defValue)
    {
        return GetDataValue(key, defValue);
    }

    public bool GetBoolValue(string key, bool defValue)
    {
        return GetDataValue(key, defValue);
    }
}
