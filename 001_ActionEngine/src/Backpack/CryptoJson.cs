using System.Text;

namespace Backpack
{
    /// <summary>
    /// Save data as plain JSON in UTF-8 bytes: no cipher and no key. Decoding gives the MiniJSON
    /// shapes (Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string, bool,
    /// null), and null for bytes that are not JSON.
    /// </summary>
    public static class CryptoJson
    {
        public static byte[] Serialize(object data)
        {
            return Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(data));
        }

        public static object Deserialize(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            return MiniJSON.Json.Deserialize(Encoding.UTF8.GetString(data));
        }
    }
}
