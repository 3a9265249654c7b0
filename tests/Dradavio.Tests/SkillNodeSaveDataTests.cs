/*
 * Checks that skill-node save data survives binary serialization. A brain tree, or a reserve
 * entry, is written to a WriteBuffer and read back through a RingBuffer. The result is compared by
 * walking the tree and by its seed, level count and damage fields.
 */
using System.Collections.Generic;
using System.Linq;
using Swift;
using Xunit;

namespace Dradavio.Tests
{
    public class SkillNodeSaveDataTests
    {
        /// <summary>
        /// Writes data and builds a new T from the written bytes; the new() constraint lets
        /// Read&lt;T&gt; construct it.
        /// </summary>
        private static T RoundTrip<T>(T data) where T : SerializableData, new()
        {
            var buffer = new WriteBuffer();
            buffer.Write(data);
            return new RingBuffer(buffer.Data).Read<T>();
        }

        /// <summary>
        /// Lists each visited node as its ID followed by its children's IDs in brackets, with "-"
        /// for an empty slot, in the order Foreach visits them.
        /// </summary>
        private static string Walk(SkillNodeSaveData d)
        {
            var list = new List<string>();
            d.Foreach(n => list.Add($"{n.ID}[{string.Join(",", n.Children.Select(c => c == null ? "-" : c.ID.ToString()))}]"));
            return string.Join(" ", list);
        }

        [Fact]
        public void TreeRoundTripKeepsEmptySlotsNull_ForeachChildrenFirst()
        {
            var brain = Game.NewRun().Brains[0];
            // Setting 42 gives damage_sum a nonzero value to carry through the round trip.
            brain.LastWaveDamageSum = 42;
            var read = RoundTrip(SkillNodeSaveData.CreateFromHead(brain));
            // the warrior's starting tree, each node's children before any grandchild
            Assert.Equal("1000[2000,2100,2001] 2000[3000,3100] 2100[3200] 2001[3001,-] 3000[2300] 3100[] 2300[3201] 3201[-] 3200[-] 3001[-]", Walk(read));
            Assert.Equal((brain.RandomSeed, brain.LevelCount, 42), (read.Seed, read.LevelCount, read.damage_sum));
            // a reserve entry has no children array, and keeps none
            var reserve = RoundTrip(SkillNodeSaveData.CreateReserveByNode(brain));
            Assert.Equal((brain.ID, brain.RandomSeed, brain.LevelCount), (reserve.ID, reserve.Seed, reserve.LevelCount));
            Assert.Null(reserve.Children);
        }
    }
}
