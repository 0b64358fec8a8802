// Stand-in for the TinyJSON library (TinyJSON.JSON): loads JSON text into a Variant, on System.Text.Json.
using System.Text.Json;

namespace TinyJSON
{
    public static class JSON
    {
        static readonly JsonDocumentOptions options_ = new JsonDocumentOptions
        {
            CommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        /// <summary>
        /// Parses JSON text into a Variant; Variant.Make&lt;T&gt;() then decodes it into a type.
        /// Malformed text throws DecodeException.
        /// </summary>
        public static Variant Load(string json)
        {
            if (json == null)
            {
                throw new DecodeException("Can't load null JSON text");
            }
            try
            {
                using (var doc = JsonDocument.Parse(json.TrimStart('\uFEFF'), options_))
                {
                    return new Variant(doc.RootElement.Clone());
                }
            }
            catch (JsonException e)
            {
                throw new DecodeException("Malformed JSON: " + e.Message, e);
            }
        }

        /// <summary>
        /// Only keeps a type for ahead-of-time compiled builds; decoding here uses plain reflection,
        /// so there is nothing to do.
        /// </summary>
        public static void SupportTypeForAOT<T>()
        {
        }
    }
}
