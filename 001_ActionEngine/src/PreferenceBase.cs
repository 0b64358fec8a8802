/*
 * Base class for a named preference block stored as a dictionary in a preferences storage. Restore
 * fills the dictionary from saved data, converting it through Migrate when the saved version
 * differs from GetDataVersion and the subclass says conversion is needed. It then ensures the
 * dictionary exists and calls OnInitialize. Writes through SetDataValue or MarkDirty set a dirty
 * flag. Save hands the dictionary to the manager and clears the flag, so only changed blocks are
 * written. Restore must run before any get or set, because the dictionary is created there.
 */
using System.Collections.Generic;
using Backpack;

public abstract class PreferenceBase : IPreference
{
    Dictionary<string, object> data_;

    bool isDirty_;

    public abstract string GetName();

    public virtual int GetDataVersion() { return 0; }

    protected virtual bool IsMigrationNeeded(int fromVersion) { return false; }
    protected virtual void Migrate(int fromVersion, Dictionary<string, object> oldData, Dictionary<string, object> newData) { }

    protected virtual void OnInitialize() { }
    protected virtual void OnBeforeSave() { }

    /// <summary>
    /// Save adds under "data", so prefData must not already hold that key or Dictionary.Add throws.
    /// </summary>
    void IPreference.Save(Dictionary<string, object> prefData)
    {
        OnBeforeSave();
        prefData.Add("data", data_);
        ClearDirty();
    }

    void IPreference.Restore(int dataVersion, Dictionary<string, object> prefData)
    {
        // A freshly restored block is clean; only later writes make it dirty again.
        ClearDirty();

        if (prefData != null)
            data_ = prefData.GetDictionary("data");

        // Migration runs only for existing data whose version differs and when the subclass asks
        // for it; otherwise old data is kept as it is.
        if (data_ != null && dataVersion != GetDataVersion() && IsMigrationNeeded(dataVersion))
        {
            var newData = new Dictionary<string, object>();
            Migrate(dataVersion, data_, newData);

            data_ = newData;
        }

        // A missing block or a missing "data" entry leaves an empty dictionary, so getters return
        // their defaults.
        if (data_ == null)
            data_ = new Dictionary<string, object>();

        OnInitialize();
    }

    bool IPreference.IsDirty()
    {
        return isDirty_;
    }

    protected T GetDataValue<T>(string key, T defValue = default(T))
    {
        return data_.GetValue<T>(key, defValue);
    }

    protected void SetDataValue<T>(string key, T value)
    {
        data_.SetValue(key, value);
        MarkDirty();
    }

    protected void MarkDirty()
    {
        this.isDirty_ = true;
    }

    void ClearDirty()
    {
        this.isDirty_ = false;
    }
}
