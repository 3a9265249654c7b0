using System.Collections.Generic;
using System.Linq;
using Swift;
using Xunit;

namespace Dradavio.Tests
{
    public class SkillNodeSaveDataTests
    {
        private static T RoundTrip<T>(T data) where T : SerializableData, new()
        {
            var buffer = new WriteBuffer();
            buffer.Write(data);
            return new RingBuffer(buffer.Data).Read<T>();
        }

        private static List<string> Walk(SkillNodeSaveData d)
        {
            var list = new List<string>();
            d.Foreach(n => list.Add($"{n.ID}:{n.Seed}:{n.LevelCount}:{n.damage_sum} [{string.Join(",", n.Children.Select(c => c == null ? "-" : c.ID.ToString()))}]"));
            return list;
        }

        [Fact]
        public void TreeRoundTripKeepsEmptySlotsNull_ForeachChildrenFirst()
        {
            var brain = Game.NewRun().Brains[0];
            brain.LastWaveDamageSum = 42;
            var saved = SkillNodeSaveData.CreateFromHead(brain);
            Assert.Equal(brain.MaxChildNodeCount, saved.Children.Length);
            var walk = Walk(RoundTrip(saved));
            Assert.Equal(Walk(saved), walk);

            int nodes = 0, empty = 0;
            brain.ForeachNodeFromParent(n => { nodes++; empty += n.GetChildNode.Count(c => c.IsEmpty()); }, true);
            Assert.Equal(nodes, walk.Count);
            Assert.True(empty > 0);
            // the brain's children come right after it
            Assert.Equal(saved.Children.Where(c => c != null).Select(c => c.ID), walk.Skip(1).Take(saved.Children.Count(c => c != null)).Select(w => int.Parse(w.Split(':')[0])));
            // a reserve entry has no children array, and keeps none
            var reserve = RoundTrip(SkillNodeSaveData.CreateReserveByNode(brain));
            Assert.Equal((brain.ID, brain.RandomSeed, brain.LevelCount), (reserve.ID, reserve.Seed, reserve.LevelCount));
            Assert.Null(reserve.Children);
        }
    }
}
