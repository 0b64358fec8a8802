// Stand-in for the MiniMessagePack library (MiniMessagePack.MsgPack): plain MessagePack bytes to Dictionary/List/primitives, on the MessagePack package's reader.
using System;
using System.Collections.Generic;
using System.Globalization;
using MessagePack;

namespace MiniMessagePack
{
    public static class MsgPack
    {
        /// <summary>
        /// Unpacks one MessagePack value. The bytes are plain MessagePack: nothing is deciphered.
        /// Maps become Dictionary&lt;string, object&gt; (keys that aren't strings by their
        /// invariant text; a repeated key keeps its last value), arrays List&lt;object&gt;, integers
        /// int when they fit (else long), floats double, strings string, nil null, booleans bool:
        /// the kinds the game's packed data holds. Binary, extensions, truncated or malformed bytes
        /// throw.
        /// </summary>
        public static object EncUnpack(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            var reader = new MessagePackReader(new ReadOnlyMemory<byte>(data));
            return ReadValue(ref reader);
        }

        static object ReadValue(ref MessagePackReader reader)
        {
            switch (reader.NextMessagePackType)
            {
                case MessagePackType.Nil:
                    reader.ReadNil();
                    return null;
                case MessagePackType.Boolean:
                    return reader.ReadBoolean();
                case MessagePackType.Integer:
                    return Narrow(reader.ReadInt64());
                case MessagePackType.Float:
                    return reader.ReadDouble();
                case MessagePackType.String:
                    return reader.ReadString();
                case MessagePackType.Array:
                {
                    int count = reader.ReadArrayHeader();
                    var list = new List<object>(count);
                    for (int i = 0; i < count; i++)
                    {
                        list.Add(ReadValue(ref reader));
                    }
                    return list;
                }
                case MessagePackType.Map:
                {
                    int count = reader.ReadMapHeader();
                    var dict = new Dictionary<string, object>(count);
                    for (int i = 0; i < count; i++)
                    {
                        object key = ReadValue(ref reader);
                        string keyText = key as string ?? Convert.ToString(key, CultureInfo.InvariantCulture);
                        dict[keyText] = ReadValue(ref reader);
                    }
                    return dict;
                }
                default:
                    throw new MessagePackSerializationException("Unsupported MessagePack code " + reader.NextCode);
            }
        }

        static object Narrow(long value)
        {
            if (value >= int.MinValue && value <= int.MaxValue)
            {
                return (int)value;
            }
            return value;
        }
    }
}
