/*
 * Builds a run whose brain holds one straight chain of skill nodes, then checks what each effect
 * node does in the level. Run strips the brain's children and attaches trigger 2000 with the given
 * chain below it. It then re-enters the level, removes every actor but the player and spawns
 * motionless enemies at chosen x positions, which Enemy later finds by x. With a 1 s trigger at
 * about 60 frames a second, effects first fire near frame 60, and the tests wait whole frame
 * counts counted from there.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Dradavio.Tests
{
    // Rays, supplies with the magnet, summons and organs, damage numbers: made by their nodes on the brain in battle.
    public class EffectPartsTests
    {
        private static MapScene Scene => MapSceneManager.CurMapScene;

        // A new run whose brain holds only an interval trigger (1 s) over the chain of nodes given, back in its
        // level (the nodes start as a battle starts them), the wave gone and enemies standing at the given x.
        private static SkillNode[] Run(int[] chain, params float[] enemyX)
        {
            var p = Game.NewRun();
            var brain = p.Brains[0];
            // ToArray takes a snapshot first, so the detach loop doesn't walk a collection it is
            // changing.
            foreach (var c in brain.GetChildNode.Where(c => !c.IsEmpty()).ToArray()) brain.DetachFromChildNode(c);
            SkillNode parent = brain;
            // Prepend puts 2000 first, so nodes[0] is the trigger and nodes[i] is chain[i-1]. Each
            // node becomes the child of the one before it.
            var nodes = chain.Prepend(2000).Select(id => p.AddSkillNode(id)).ToArray();
            foreach (var n in nodes)
            {
                parent.AttachChildNode(n);
                parent = n;
            }
            // Entering the level after the chain is built starts the nodes the way a battle would.
            // One frame later the wave's actors are removed, listed with ToList first so that
            // removal doesn't disturb the enumeration of ActorDic.
            MapSceneManager.Instance.EnterNextLevel();
            Game.Frames(1);
            foreach (var a in Scene.ActorDic.Values.Select(o => o.Actor).Where(a => a != p).ToList()) Scene.RemoveActor(a);
            // MoveSpeed 0 keeps each enemy exactly at its spawn x, which Enemy depends on.
            foreach (var x in enemyX) SingletonObj<ActorManager>.I.Spawn(101, new Vector2(x, 0)).MoveSpeed = 0;
            return nodes;
        }

        /// <summary>
        /// An exact float match, which holds only because these enemies never move from their spawn
        /// values.
        /// </summary>
        private static Actor Enemy(float x) => Scene.MapRoomData.Actors.First(a => a.Pos.x == x);

        [Fact]
        public void Ray_HitsTheEnemiesOnItsLineAtTheClipEvent_GoesBackAfterIdle()
        {
            // The ray at nodes[1] faces enemies at x 3, 5.5 and 7, each starting with 20 HP. Its
            // hit lands 11 frames after it appears, damaging the first two but not the one at 7.
            var ray = Run(new[] { 5000 }, 3, 5.5f, 7)[1];
            Game.Frames(60);
            Assert.Contains("ray(Clone)", Game.Screen);
            Assert.Equal(20, Enemy(3).HP);
            Game.Frames(11);
            int hit = 20 - Mathf.RoundToInt(ray.Damage);
            Assert.Equal(new[] { hit, hit, 20 }, new[] { Enemy(3).HP, Enemy(5.5f).HP, Enemy(7).HP });
            Game.Frames(20);
            Assert.DoesNotContain("ray(Clone)", Game.Screen);
        }

        [Fact]
        public void Supplies_AppearNearTheReleaser_FlyToThePlayer_CollectedForTheirCells()
        {
            var node = Run(new[] { 5100 })[1];
            var p = Player.GetPlayer();
            int cells = p.Cell;
            Game.Frames(60);
            var supply = Scene.MapRoomData.Actors.Single(a => a != p);
            Assert.Same(node, supply.SuppliesEffectNode);
            // The supply appears about 3 units from the origin and is within 0.6 to 2.5 units
            // after 3 frames. Ten frames later it is off the map without dying, and 3 cells have
            // been added.
            Assert.Equal(3, supply.Pos.magnitude, 1);
            Game.Frames(3);
            Assert.InRange(supply.Pos.magnitude, 0.6f, 2.5f);
            Game.Frames(10);
            Assert.Null(supply.Map);
            Assert.False(supply.IsDead());
            Assert.Contains($"CellNumText [\"{cells + 3}\"]", Game.Screen);
        }

        [Fact]
        public void Summon_WalksToItsOwner_FiresItsChild_OrganOnThePlayerMirrorsItsState()
        {
            // For the chain 5200, 2001, 3000: nodes[1] is the summon and nodes[3] is the slash,
            // whose blade organ appears under the player and blinks when it fires.
            var nodes = Run(new[] { 5200, 2001, 3000 }, 1.5f);
            SkillNode summon = nodes[1], slash = nodes[3];
            var player = Scene.GetActorObj(Player.GetPlayer());
            var organ = player.GetComponentInChildren<OrganObj>();
            Assert.Contains("Organs\n      blade(Clone)\n        ani [state idle]", Game.Screen);
            Game.Frames(63);
            Assert.Contains("Organs\n      blade(Clone)\n        ani [state blink]", Game.Screen);
            var imp = Scene.MapRoomData.Actors.Single(a => a.SummonEffectNode == summon);
            float start = imp.Pos.x;
            Game.Frames(30);
            // Over 30 frames the imp moves left toward the enemy at 1.5: at least 1 unit from its
            // start, but not past 0.9.
            Assert.InRange(imp.Pos.x, 0.9f, start - 1);
            Assert.Equal(20, Enemy(1.5f).HP);
            Game.Frames(30);
            Assert.True(Enemy(1.5f).HP < 20);
            // Detaching the slash removes its organ. Unity's overloaded == treats a destroyed
            // component as null, which a plain null check would not.
            slash.ParentNode.DetachFromChildNode(slash);
            Game.Frames(1);
            Assert.True(organ == null);
        }

        [Fact]
        public void Summon_TakenOffMidBattleLeavesWithItsNode_PutBackMakesOne()
        {
            var nodes = Run(new[] { 5200 });
            // Counts the live summons tied to nodes[1].
            int Imps() => Scene.MapRoomData.Actors.Count(a => a.SummonEffectNode == nodes[1]);
            Game.Frames(63);
            Assert.Equal(1, Imps());
            // After a detach followed by the workshop-close notification, the imp is gone with no
            // frame in between.
            nodes[0].DetachFromChildNode(nodes[1]);
            SingletonObj<EventHub>.I.NotifyOnWorkShopClose();
            Assert.Equal(0, Imps());
            // Re-attaching brings one new imp, but only after the trigger fires again within 120
            // frames.
            nodes[0].AttachChildNode(nodes[1]);
            SingletonObj<EventHub>.I.NotifyOnWorkShopClose();
            Game.Frames(120);
            Assert.Equal(1, Imps());
        }

        [Fact]
        public void DamageNumbers_OneSumPerActorAfterTheDelay_NoneWithShowDamageOff()
        {
            var ray = Run(new[] { 5000 }, 3)[1];
            // The ray hits at about frame 71. The number shows between frames 72 and 84 as one
            // summed value.
            Game.Frames(72);
            Assert.DoesNotContain("damage", Game.Screen);
            Game.Frames(12);
            Assert.Contains($"NoLogicEffect\n    damage [\"{Mathf.RoundToInt(ray.Damage)}\"]", Game.Screen);
            // With damage display off, a second hit still lands (20 HP minus two hits) but no
            // number shows.
            GameDataManager.Instance.SetShowDamage(false);
            Game.Frames(60);
            Assert.Equal(20 - 2 * Mathf.RoundToInt(ray.Damage), Enemy(3).HP);
            Assert.DoesNotContain("damage", Game.Screen);
        }
    }
}
