/// <summary>
/// Records kept by string key.
/// </summary>
public sealed class StrRecordCollection<T> : RecordCollection<string, T> where T : Record, new()
{
    protected override string ParseKey(string key)
    {
        return key;
    }
}
