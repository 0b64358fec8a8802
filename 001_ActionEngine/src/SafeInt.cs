/// <summary>
/// An int kept inside an object, so a record can hold it and change it in place. Value and
/// UnsafeValue read the same number; UnsafeValue is the read-only view for quick checks.
/// </summary>
public sealed class SafeInt
{
    public SafeInt(int value)
    {
        Value = value;
    }

    public int Value { get; set; }

    public int UnsafeValue
    {
        get { return Value; }
    }
}
