using System.Globalization;

/// <summary>
/// Records kept by int key, such as world levels and gates.
/// </summary>
public sealed class IntRecordCollection<T> : RecordCollection<int, T> where T : Record, new()
{
    protected override int ParseKey(string key)
    {
        return int.Parse(key, CultureInfo.InvariantCulture);
    }
}
