/// <summary>
/// Combines hash codes into one, the same in every run. Files in the global namespace find this
/// class before System.HashCode, even with "using System;".
/// </summary>
public static class HashCode
{
    public static int GetHashCode(params int[] hashCodes)
    {
        unchecked
        {
            int hash = 17;
            for (int i = 0; i < hashCodes.Length; ++i)
            {
                hash = hash * 31 + hashCodes[i];
            }
            return hash;
        }
    }
}
