/*
 * Tests the skill-node editing rules directly against the manager and the ConnectCheck and
 * ReplaceableCheck results, without going through the UI. Every test first calls Tree, which
 * starts a new run and rebuilds the shared static player, brain and nodes, so no state carries
 * over between tests. Fill extends a chain down slot 0 until the brain reaches its node capacity,
 * and WorkshopTests also uses it for its limit case.
 */
using System.Linq;
using Xunit;
using static Xunit.Assert;
using static Dradavio.ConnectCheck;
using static Dradavio.ReplaceableCheck;
using static Dradavio.SkillNodeEx;

namespace Dradavio.Tests
{
    // The editing rules on a fresh brain of the new run's player: brain(2000(3200, -), -, -).
    public class WorkshopRuleTests
    {
        /// <summary>
        /// The singleton is looked up again on every access rather than cached, so each new run
        /// gets whatever instance is current.
        /// </summary>
        static SkillNodeManager M => SingletonObj<SkillNodeManager>.I;
        static Player P;
        static BrainNode B;
        static SkillNode T, Burn;
        /// <summary>
        /// AddSkillNode places the new node in P's inventory and returns it, so N both creates a
        /// candidate and makes it available to the connect and replace calls.
        /// </summary>
        static SkillNode N(int id) => P.AddSkillNode(id);

        // Hangs burn / diffuse-trigger pairs in slot 0 down from at until the first brain is full.
        public static void Fill(Player p, SkillNode at)
        {
            // Each pass hangs 3200 under a trigger and 2100 under anything else, then steps into
            // the node it just hung. The count is taken again on every pass, so the loop ends as
            // soon as the brain's count goes past BrainNodeCapacity.
            for (; CountNodes(at.GetBrain()) <= BrainNodeCapacity; at = at.GetChildNode[0])
                M.ConnectFromInventory(p, at, p.AddSkillNode(at.SkillBigNodeType == SkillBigNodeType.Trigger ? 3200 : 2100), 0);
        }

        /// <summary>
        /// Tree assigns T and Burn inside the connect calls, which gives brain slot 0 to T and T's
        /// slot 0 to Burn.
        /// </summary>
        static void Tree()
        {
            P = Game.NewRun();
            B = (BrainNode)SkillNodeFactory.I.CreateNode(1000, 1, 0);
            P.AddBrain(B);
            M.ConnectFromInventory(P, B, T = N(2000), 0);
            M.ConnectFromInventory(P, T, Burn = N(3200), 0);
        }

        [Fact]
        public void CanConnectChecksInOrder()
        {
            Tree();
            // Burn already hangs under T, so connecting the pair into a different slot is refused
            // as AlreadyConnected, not treated as a move.
            Equal(AlreadyConnected, CanConnect(T, Burn, 1));
            Equal(AlreadyConnected, CanConnect(Burn, T, 0, true)); // into its own subtree
            Equal(ChildExisted, CanConnect(T, N(2000), 0)); // before the type checks
            Equal(SameNodeType, CanConnect(Burn, N(3300), 0));
            Equal(ErrorInterface, CanConnect(B, N(3000), 1)); // effects don't hang on the brain
            Equal(ErrorInterface, CanConnect(B, N(2300), 1)); // nor triggers without an interval
            Equal(ErrorInterface, CanConnect(T, N(2100), 1));
            Equal(Success, CanConnect(Burn, N(2300), 0));
            // After Fill the brain is at its limit, so the next check can only fail on the count.
            Fill(P, Burn);
            Equal(ChildCountLimit, CanConnect(B, N(2000), 1));
            Equal(Success, M.ChangeConnectFromMapNodeComponentToSlot(P, T, (EmptyNode)B.GetChildNode[2])); // a move isn't counted again
        }

        [Fact]
        public void ReplaceKeepsFittingChildrenAndSendsTheRestToTheInventory()
        {
            Tree();
            // T now has children in both slots, 3200 in slot 0 and 3100 in slot 1. The replace
            // cases below depend on that.
            M.ConnectFromInventory(P, T, N(3100), 1);
            var d = N(2100);
            Equal(TotallyReplaced, SkillNodeCanReplace(N(2001), T));
            Equal(ReplacedToInventory, SkillNodeCanReplace(d, T)); // one slot for two children
            Equal(None, SkillNodeCanReplace(N(3000), T));
            Equal(None, SkillNodeCanReplace(d, B));
            // Burn is T's own child, so it cannot take T's place.
            False(M.ReplaceSkillNodeFromMapNodeComponent(P, T, Burn, out string why));
            Equal("parentconflict", why);
            False(M.ReplaceSkillNodeFromInventoryNode(P, N(3000), T, out why));
            Equal("notcompatible", why);
            // d takes T's place under the brain and keeps Burn in its single slot. T itself and
            // the 3100 that has no slot left both go to the inventory.
            True(M.ReplaceSkillNodeFromInventoryNode(P, d, T, out _));
            Same(d, B.GetChildNode[0]);
            Same(Burn, d.GetChildNode[0]);
            Contains(T, P.SkillNodeInventory);
            Contains(P.SkillNodeInventory, n => n.ID == 3100);
        }

        [Fact]
        public void RecycleAloneLeavesTheSlotEmptyAndTheChildrenInTheInventory()
        {
            Tree();
            // The cell count is saved first because only the difference is checked.
            int cells = P.Cell;
            Equal(2 + 3, RecycleCellNum(T, P, true)); // the table's recycle_cell of both
            M.RecycleConnectedSkillNode(P, T, false);
            // Recycling with false credits only T's 2 cells, not the 5 counted with its child.
            // Burn is kept and moved to the inventory.
            Equal(cells + 2, P.Cell);
            // The slot is not left null: an EmptyNode takes it and records the parent and slot
            // index, and later connects rely on these.
            True(B.GetChildNode[0] is EmptyNode e && e.ParentNode == B && e.ChildIndex == 0);
            True(P.SkillNodeInventory.Contains(Burn) && !P.AllSkillNodes.Contains(T));
        }

        [Fact]
        public void OverCapacityParalysesTheBrainUntilANodeLeaves()
        {
            Tree();
            BrainUnEffectReason got = 0;
            bool back = false;
            SingletonObj<EventHub>.I.OnBrainUnEffect += (b, r) => got = r;
            SingletonObj<EventHub>.I.OnBrainReEffect += b => back = b == B;
            Fill(P, Burn);
            var extra = N(2000);
            B.AttachChildNode(extra); // as a save from a larger capacity would
            // AfterEdit is what evaluates capacity after the direct attach. That evaluation raises
            // OnBrainUnEffect and sets the brain's reason.
            M.AfterEdit(P);
            Equal(BrainUnEffectReason.BrainNodeCapacityLimit, got);
            Equal(got, B.UnEffectReason);
            // Removing one node brings the count back within capacity, which fires OnBrainReEffect
            // and resets the reason to NormalEffect.
            M.DisconnectSkillNode(P, extra, false);
            True(back && B.UnEffectReason == BrainUnEffectReason.NormalEffect);
            True(ParameterCal.GetSkillNodeAttenuation(Burn.GetChildNode[0], P) < 0); // a second trigger generation
        }
    }
}
