/*
 * Checks that the path entries a level reads for limits, best paths and hints survive being
 * written to bytes and read back. RoundTrip serializes a value into memory and deserializes a
 * fresh instance from a copy of those bytes. Each test compares that copy field by field or as a
 * whole.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    // The path files' binary entries (a level reads them for limits, best paths and hints).
    public class PathDataTests
    {
        /// <summary>
        /// The new() constraint lets the copy be built empty, so every field it holds afterwards
        /// must come from the bytes.
        /// </summary>
        static T RoundTrip<T>(T value) where T : IByteSerializable, new()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            value.Serialize(writer);
            // Flushes the writer so buffered bytes reach the stream before ToArray takes them.
            writer.Flush();
            var copy = new T();
            copy.Deserialize(new BinaryReader(new MemoryStream(stream.ToArray())));
            return copy;
        }

        [Fact]
        public void Path_info_round_trips_through_variable_length_ints()
        {
            // The values cover a small int, one above a single byte, a negative one, the largest
            // int, a fractional float and a flag.
            var info = new PathInfo
            {
                bigCookieCount = 3,
                smallCookieCount = 300,
                bestStep = -1,
                bestRotation = int.MaxValue,
                bestTime = 12.5f,
                finishedWithRotation = true,
            };
            var copy = RoundTrip(info);
            Assert.Equal(3, copy.bigCookieCount);
            Assert.Equal(300, copy.smallCookieCount);
            Assert.Equal(-1, copy.bestStep);
            Assert.Equal(int.MaxValue, copy.bestRotation);
            Assert.Equal(12.5f, copy.bestTime);
            Assert.True(copy.finishedWithRotation);
        }

        [Fact]
        public void Map_node_state_round_trips_through_bytes()
        {
            var node = new MapNodeState
            {
                ellieState = 1,
                switchState = 2,
                localViewType = ViewType.LEFT,
                localWorldPosition = new IntCoord(-2, 3, 4),
            };
            // Assert.Equal compares with the type's Equals, so every field, the negative
            // coordinate included, must come back unchanged.
            Assert.Equal(node, RoundTrip(node));
        }
    }
}
