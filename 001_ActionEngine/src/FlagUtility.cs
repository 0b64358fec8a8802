using System;

/// <summary>
/// Bit flags of [Flags] enums.
/// </summary>
public static class FlagUtility
{
    /// <summary>
    /// True when every bit of flag is set in value; never for a flag of 0.
    /// </summary>
    public static bool IsSet<T>(this T value, T flag) where T : struct, Enum
    {
        long bits = Convert.ToInt64(flag);
        return bits != 0 && (Convert.ToInt64(value) & bits) == bits;
    }

    public static void Set<T>(ref T value, T flag) where T : struct, Enum
    {
        value = (T)Enum.ToObject(typeof(T), Convert.ToInt64(value) | Convert.ToInt64(flag));
    }
}
