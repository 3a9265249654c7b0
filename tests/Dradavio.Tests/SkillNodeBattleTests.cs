/*
 * Exercises skill nodes inside a live battle. Triggers and effects are built by id, attached into
 * small trees and fired directly. The tests watch the results through EventHub events, actor HP,
 * buff lists, effect units and the rendered screen text, advancing time with Game.Frames. Quiet
 * clears the scene and stops the brains so that only the nodes under test act. Enemy places
 * motionless targets at fixed points, which keeps hit geometry predictable, and Node<T> creates
 * and starts a node bound to the player.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Dradavio.Tests
{
    public class SkillNodeBattleTests
    {
        private static EventHub Hub => SingletonObj<EventHub>.I;
        /// <summary>
        /// A property and not a field, so each access reads the map scene that is current after a
        /// new run replaces it.
        /// </summary>
        private static MapScene Scene => MapSceneManager.CurMapScene;

        // A new run with the brains stopped and the first wave gone.
        private static Player Quiet()
        {
            var p = Game.NewRun();
            // Unregistering every brain from GameDriver updates stops the starting tree from
            // firing on its own.
            p.Brains.ForEach(b => GameDriver.I.RegUpdateNode(b, false));
            // ToList takes a snapshot first because RemoveActor changes ActorDic, which would
            // otherwise be mid-enumeration; the player is the only actor kept.
            foreach (var a in Scene.ActorDic.Values.Select(o => o.Actor).Where(a => a != p).ToList()) Scene.RemoveActor(a);
            return p;
        }

        /// <summary>
        /// Spawns actor 101 with HP and max HP set to hp (1000 by default) and speed 0, so
        /// positions and HP baselines in the assertions stay fixed.
        /// </summary>
        private static Actor Enemy(float x, float y, int hp = 1000)
        {
            var a = SingletonObj<ActorManager>.I.Spawn(101, new Vector2(x, y));
            a.MaxHP = a.HP = hp;
            a.MoveSpeed = 0;
            return a;
        }

        /// <summary>
        /// The cast throws when the id builds a different node type. Player is assigned before
        /// StartEffect, so the node is live and bound before a test wires or fires it.
        /// </summary>
        private static T Node<T>(int id, Player p) where T : SkillNode
        {
            var n = (T)SkillNodeFactory.I.CreateNode(id, 1, 0);
            n.Player = p;
            n.StartEffect();
            return n;
        }

        /// <summary>
        /// The warrior's starting brain begins with an interval trigger and holds an event trigger
        /// three levels down. Over 300 frames the HashSet records each screen marker at most once,
        /// so a count of 5 means beam, slash, fire, area and a dying fire unit all appeared. A
        /// positive Cell and a damage sum on the second grandchild show that enemies were hit.
        /// </summary>
        [Fact]
        public void NewRun_StartingBrainFires_MeleeBeamBuffAndAreaAct_EnemiesDieAndDrop()
        {
            var p = Game.NewRun();
            var brain = p.Brains[0];
            Assert.IsType<IntervalTriggerNode>(brain.GetChildNode[0]);
            Assert.IsType<EventTriggerNode>(brain.GetChildNode[0].GetChildNode[0].GetChildNode[0]);
            var seen = new HashSet<string>();
            for (int i = 0; i < 300; i++)
            {
                Game.Frames(1);
                var s = Game.Screen;
                foreach (var k in new[] { "Beam_1 [warrior_0 ->", "slash", "fire(Clone)", "area_1(Clone)", "fire_unit(Clone) [state death]" })
                {
                    if (s.Contains(k)) seen.Add(k);
                }
            }
            Assert.Equal(5, seen.Count);
            Assert.True(p.Cell > 0);
            Assert.True(brain.GetChildNode[0].GetChildNode[1].LastWaveDamageSum > 0);
        }

        /// <summary>
        /// Enemies stand at x 1, -1 and 3. A melee attack from the origin toward +x reaches only
        /// the one at x 1, so the hub reports just that actor and its HP falls below 1000.
        /// </summary>
        [Fact]
        public void MeleeAttack_SceneAnswersWithActorsInTheFan()
        {
            var p = Quiet();
            var front = Enemy(1, 0);
            Enemy(-1, 0);
            Enemy(3, 0);
            var melee = Node<MeleeEffectNode>(3000, p);
            List<Actor> hit = null;
            Hub.OnMeleeHitActors += (n, s, t) => hit = t;
            Hub.NotifyMeleeAttack(melee, p, Vector3.right, Vector3.zero);
            Assert.Equal(new[] { front }, hit);
            Assert.True(front.HP < 1000);
        }

        /// <summary>
        /// The target list holds a new Actor that belongs to no scene, and the player; the missing
        /// actor is skipped and one beam is still made. Enemies at (4,0) and (2,0.3) both lose HP,
        /// and the second is measured from its own 999 baseline. After 70 frames the beam expires,
        /// raises OnRemoveBeam once and leaves the screen.
        /// </summary>
        [Fact]
        public void Beam_HitsWhatCrossesIt_ExpiresAndTellsTheNode_ListPathSkipsMissingTargets()
        {
            var p = Quiet();
            var far = Enemy(4, 0);
            var between = Enemy(2, 0.3f);
            between.HP = 999;
            Enemy(0, 6);
            var beam = Node<BeamEffectNode>(3100, p);
            beam.Effect(p, new List<Actor> { new Actor(), p });
            Assert.Single(beam.BeamSkills);
            Game.Frames(1);
            Assert.True(far.HP < 1000 && between.HP < 999);
            int removed = 0;
            Hub.OnRemoveBeam += b => removed++;
            Game.Frames(70);
            Assert.Equal(1, removed);
            Assert.DoesNotContain("Beam_1", Game.Screen);
        }

        /// <summary>
        /// Two applications on one enemy merge into a single buff with layer 2. After 65 frames HP
        /// is 1000 - 4 * 2 = 992, and the buff shows effect units. When the buff ends,
        /// OnRemoveActorBuff fires with that same buff while its controller is still out, and the
        /// controller's removal follows within 30 frames. The while loop has no frame limit and
        /// runs for as long as the buff lasts.
        /// </summary>
        [Fact]
        public void Buff_ShowsUnits_TicksDamage_Stacks_EndsWithUnits()
        {
            var p = Quiet();
            var e = Enemy(2, 0);
            var node = Node<BuffEffectNode>(3200, p);
            node.Effect(p, new List<Actor> { e });
            node.Effect(p, new List<Actor> { e });
            var buff = Assert.Single(e.BuffList);
            Assert.Equal(2, buff.Layer);
            Assert.False(p.CheckBuffCanAdd(p, 1));
            Game.Frames(65);
            Assert.Equal(1000 - 4 * 2, e.HP);
            Assert.NotEmpty(buff.EffectCtrl.ActorEffects);
            ActorBuff ended = null;
            ActorEffectCtrl gone = null;
            Hub.OnRemoveActorBuff += b => ended = b;
            Hub.OnRemoveActorBuffObj += c => gone = c;
            while (ended == null) Game.Frames(1);
            Assert.Same(buff, ended);
            Assert.Null(gone);
            Game.Frames(30);
            Assert.NotNull(gone);
        }

        /// <summary>
        /// Buff type 2 on the player multiplies its speed by 1.3, for example from 5 to 6.5. Type 3
        /// on the enemy takes its speed from 2 to 1 and registers as MoveSpeedDown. 70 frames later
        /// both speeds are back at their starting values.
        /// </summary>
        [Fact]
        public void GainAndSlowBuffs_ChangeSpeedWhileOn()
        {
            var p = Quiet();
            var e = Enemy(2, 0);
            e.MoveSpeed = 2;
            float speed = p.MoveSpeed;
            SkillNodeEx.CreateAndAddBuff(null, 2, p, p, 1, 1, 1);
            SkillNodeEx.CreateAndAddBuff(null, 3, e, p, 1, 1, 1);
            Assert.Equal(speed * 1.3f, p.MoveSpeed, 3);
            Assert.Equal(1, e.MoveSpeed, 3);
            Assert.True(SingletonObj<BuffManager>.I.CheckActorBuffExit<MoveSpeedDown>(e, out _));
            Game.Frames(70);
            Assert.Equal(speed, p.MoveSpeed, 3);
            Assert.Equal(2, e.MoveSpeed, 3);
        }

        [Fact]
        public void Area_FirstPoissonAreaGetsUnits_HitsEveryInterval_EndsThroughGroundDeath()
        {
            var p = Quiet();
            // Clearing the static PreSamplePoints makes this the first area to sample its points,
            // which is the case the test name covers.
            AreaEffect.PreSamplePoints = null;
            var e = Enemy(1, 0);
            Enemy(5, 0);
            var node = Node<BuffEffectNode>(3200, p);
            var diffuse = Node<DiffuseTriggerNode>(2100, p);
            diffuse.AttachChildNode(node);
            int hits = 0;
            Hub.OnAreaEffectHitActors += (s, a) => hits++;
            // Triggering reports one hit at once and 4 to 6 over the next 60 frames. By then the
            // enemy at x 1 holds one buff with layer 3, and 240 more frames leave the area
            // inactive with no area skills in SkillManager.
            diffuse.Trigger(p);
            var area = Object.FindObjectOfType<AreaEffect>();
            Assert.Equal(1, hits);
            Game.Frames(60);
            Assert.InRange(hits, 4, 6);
            Assert.NotEmpty(area.AreaUnitEffects);
            Assert.Equal("effect_area_unit", area.AreaUnitEffects[0].GetComponent<SpriteRenderer>().sortingLayerName);
            Assert.Equal(3, Assert.Single(e.BuffList).Layer);
            Game.Frames(240);
            Assert.False(area.active);
            Assert.Empty(SingletonObj<SkillManager>.I.AreaSkills);
        }

        /// <summary>
        /// The buff carries an interval trigger whose melee child fires from the buffed enemy. Over
        /// 95 frames there are 3 strikes, each at x 2 where the enemy stands, while SkillManager
        /// holds exactly one timer. 120 frames later the buff has ended and its timer is gone.
        /// </summary>
        [Fact]
        public void IntervalTriggerUnderBuff_ReportsFromItsUnitsTimer_UntilTheBuffEnds()
        {
            var p = Quiet();
            var e = Enemy(2, 0);
            var buff = Node<BuffEffectNode>(3200, p);
            var pulse = Node<IntervalTriggerNode>(2400, p);
            var melee = Node<MeleeEffectNode>(3000, p);
            buff.AttachChildNode(pulse);
            pulse.AttachChildNode(melee);
            var at = new List<Vector3>();
            Hub.OnMeleeAttack += (n, s, d, pos) => at.Add(pos);
            buff.Effect(p, new List<Actor> { e });
            Game.Frames(95);
            Assert.Equal(3, at.Count);
            Assert.All(at, v => Assert.Equal(2, v.x, 3));
            Assert.Single(SingletonObj<SkillManager>.I.Timers);
            Game.Frames(120);
            Assert.Empty(SingletonObj<SkillManager>.I.Timers);
        }

        /// <summary>
        /// Trigger 2310 ignores a Hit event and fires its slow child only on ActorDead, which
        /// leaves a single MoveSpeedDown. Trigger 2300 fires on Hit, and its gain-buff child lands
        /// on the caster while the enemy gets none.
        /// </summary>
        [Fact]
        public void EventTrigger_FiresOnlyOnItsEvent()
        {
            var p = Quiet();
            var e = Enemy(2, 0);
            var onKill = Node<EventTriggerNode>(2310, p);
            var slow = Node<BuffEffectNode>(3300, p);
            onKill.AttachChildNode(slow);
            onKill.TriggerEvent(p, NodeEvent.Hit, new List<Actor> { e });
            Assert.Empty(e.BuffList);
            onKill.TriggerEvent(p, NodeEvent.ActorDead, new List<Actor> { e });
            Assert.IsType<MoveSpeedDown>(Assert.Single(e.BuffList));
            // a gain buff on hit: the enemy refuses it, the caster gets it
            var onHit = Node<EventTriggerNode>(2300, p);
            onHit.AttachChildNode(Node<BuffEffectNode>(4190, p));
            onHit.TriggerEvent(p, NodeEvent.Hit, new List<Actor> { e });
            Assert.IsType<GainBuff>(Assert.Single(p.BuffList));
            Assert.DoesNotContain(e.BuffList, b => b is GainBuff);
        }

        /// <summary>
        /// After 70 frames every unit of the buff plays idle_1 or idle_2, and one frame after
        /// OutBurst all of them are in release. TimeFreeze stops their animators. With auto alpha
        /// off, an alpha setting of 4 gives sprite alpha 0.4. Clearing battle effects empties the
        /// buff list and removes fire(Clone) from the screen.
        /// </summary>
        [Fact]
        public void EffectUnits_BornIdleReleaseDeath_FreezeAlphaClear_TimedEffectEnds()
        {
            var p = Quiet();
            var e = Enemy(2, 0);
            Node<BuffEffectNode>(3200, p).Effect(p, new List<Actor> { e });
            Game.Frames(70);
            var units = e.BuffList[0].EffectCtrl.ActorEffects;
            bool All(params string[] s) => units.TrueForAll(u => s.Any(u.Animator_Effect.GetCurrentAnimatorStateInfo(0).IsName));
            Assert.True(All("idle_1", "idle_2"));
            var released = units.ToList();
            e.BuffList[0].EffectCtrl.OutBurst();
            Game.Frames(1);
            Assert.True(All("release"));
            GameDriver.I.TimeFreeze = true;
            Assert.Equal(0, units[0].Animator_Effect.speed);
            GameDriver.I.TimeFreeze = false;
            GameDataManager.Instance.SetAutoEffectAlpha(false);
            GameDataManager.Instance.SetEffectAlpha(4);
            Assert.Equal(0.4f, units[0].GetComponentInChildren<SpriteRenderer>().color.a, 3);
            Hub.NotifyClearBattleEffect();
            Assert.Empty(e.BuffList);
            Assert.DoesNotContain("fire(Clone)", Game.Screen);
            // units released mid-release come back from the pool and change their idle clip again
            SkillNodeEx.CreateAndAddBuff(null, 1, e, p, 60, 1, 1);
            // The player's HP is raised so that it survives the 900 frames that follow.
            p.HP = p.MaxHP = 100000;
            var idles = new Dictionary<ActorEffectUnit, HashSet<string>>();
            for (int i = 0; i < 900; i++)
            {
                Game.Frames(1);
                // Units are keyed by reference, so a pooled unit reused by the new buff is
                // recognised as one of those released earlier.
                foreach (var u in e.BuffList[0].EffectCtrl.ActorEffects)
                {
                    var state = u.Animator_Effect.GetCurrentAnimatorStateInfo(0);
                    (idles.TryGetValue(u, out var seen) ? seen : idles[u] = new HashSet<string>()).UnionWith(new[] { "idle_1", "idle_2" }.Where(state.IsName));
                }
            }
            // Every unit released earlier reappears under the new buff, and every unit seen played
            // both idle clips.
            Assert.Subset(released.ToHashSet(), idles.Keys.ToHashSet());
            Assert.All(idles.Values, seen => Assert.Equal(2, seen.Count));
            Hub.NotifyClearBattleEffect();
            // A pooled controller is started without a buff at x -3 with the slash effect. It is
            // still active at 30 frames and has ended by 60.
            var timed = ObjectPool<ActorEffectCtrl>.I.Get();
            timed.transform.position = new Vector3(-3, 0, 0);
            timed.InitActorEffectWithOutBuffSkill("slash", new Rect(0, 0, 1, 1), null);
            Game.Frames(30);
            Assert.True(timed.active);
            Assert.Equal(-3, timed.transform.position.x, 3); // a reused buff ctrl no longer follows its old actor
            Game.Frames(30);
            Assert.False(timed.active);
        }

        /// <summary>
        /// Buff 3300 shows no effect units, yet its controller exists and drives the pulse child:
        /// 65 frames bring 2 melee strikes.
        /// </summary>
        [Fact]
        public void HiddenFrostBuff_GetsAController_ItsPulseStrikes()
        {
            var p = Quiet();
            var e = Enemy(2, 0);
            var frost = Node<BuffEffectNode>(3300, p);
            var pulse = Node<IntervalTriggerNode>(2400, p);
            frost.AttachChildNode(pulse);
            pulse.AttachChildNode(Node<MeleeEffectNode>(3000, p));
            int strikes = 0;
            Hub.OnMeleeAttack += (n, s, d, pos) => strikes++;
            frost.Effect(p, new List<Actor> { e });
            Game.Frames(65);
            Assert.Equal(2, strikes);
            Assert.Empty(e.BuffList[0].EffectCtrl.ActorEffects);
        }

        /// <summary>
        /// Beam 4110 links the player to the enemy that holds buff type 1. Within 35 frames its
        /// pulse child fires melee at each end, first at the player's position and then at the
        /// enemy's.
        /// </summary>
        [Fact]
        public void BeamWithPulseChild_FiresTheChildAtBothEnds()
        {
            var p = Quiet();
            var e = Enemy(2, 0);
            SkillNodeEx.CreateAndAddBuff(null, 1, e, p, 5, 1, 1);
            var beam = Node<BeamEffectNode>(4110, p);
            var pulse = Node<IntervalTriggerNode>(2400, p);
            beam.AttachChildNode(pulse);
            pulse.AttachChildNode(Node<MeleeEffectNode>(3000, p));
            var at = new List<Vector3>();
            Hub.OnMeleeAttack += (n, s, d, pos) => at.Add(pos);
            beam.Effect(p);
            Game.Frames(35);
            Assert.Equal(new[] { p.Pos.ToV3(), e.Pos.ToV3() }, at);
        }

        /// <summary>
        /// Fired before any buff exists, 4110 links nothing. Next, one enemy gets buff type 1, one
        /// gets type 3, the player gets type 2, one enemy gets none, and actor 201 is spawned.
        /// Linked sorts the actors at the beam ends by y, so the order of BeamSkills does not
        /// matter. 4100 links the player, 4110 links the type 1 and type 3 enemies, 4120 links only
        /// the type 3 one, and 4130 links only actor 201.
        /// </summary>
        [Fact]
        public void BeamLinkTypes_LinkOnlyTheActorsTheyName()
        {
            var p = Quiet();
            var beams = new[] { 4100, 4110, 4120, 4130 }.Select(id => Node<BeamEffectNode>(id, p)).ToArray();
            beams[1].Effect(p);
            Assert.Empty(beams[1].BeamSkills);
            var burnt = Enemy(1, 0);
            var chilled = Enemy(0, 1);
            Enemy(-1, 0);
            var boss = SingletonObj<ActorManager>.I.Spawn(201, new Vector2(0, -1));
            SkillNodeEx.CreateAndAddBuff(null, 1, burnt, p, 5, 1, 1);
            SkillNodeEx.CreateAndAddBuff(null, 3, chilled, p, 5, 1, 1);
            SkillNodeEx.CreateAndAddBuff(null, 2, p, p, 5, 1, 1);
            Actor[] Linked(BeamEffectNode b)
            {
                b.Effect(p);
                return b.BeamSkills.Select(s => s.End.GetComponent<ActorObj>().Actor).OrderBy(a => a.Pos.y).ToArray();
            }
            Assert.Equal(new[] { p }, Linked(beams[0]));
            Assert.Equal(new[] { burnt, chilled }, Linked(beams[1]));
            Assert.Equal(new[] { chilled }, Linked(beams[2]));
            Assert.Equal(new[] { boss }, Linked(beams[3]));
        }

        /// <summary>
        /// Melee 4140 strikes upward once and still damages the enemies on both sides, at x 1 and
        /// -1.2. After HP is reset, 4150 strikes right and then left, so the recorded directions
        /// are up, right, left.
        /// </summary>
        [Fact]
        public void SelfCentredMeleeStrikesUp_TwoWayMeleeStrikesBothWays()
        {
            var p = Quiet();
            var front = Enemy(1, 0);
            var back = Enemy(-1.2f, 0);
            var dirs = new List<Vector3>();
            Hub.OnMeleeAttack += (n, s, d, pos) => dirs.Add(d);
            Node<MeleeEffectNode>(4140, p).Effect(p);
            Assert.True(front.HP < 1000 && back.HP < 1000);
            front.HP = back.HP = 1000;
            Node<MeleeEffectNode>(4150, p).Effect(p);
            Assert.Equal(new[] { Vector3.up, Vector3.right, new Vector3(-1, 0, 0) }, dirs);
            Assert.True(front.HP < 1000 && back.HP < 1000);
        }

        /// <summary>
        /// Burn 3200 carries an end-of-buff trigger with a slow child. At 150 frames the enemy
        /// still holds only the AbnormalBuff. By 240 frames that buff has ended and the trigger has
        /// put a single MoveSpeedDown in its place.
        /// </summary>
        [Fact]
        public void BuffEndTrigger_FiresWhenItsBuffEnds()
        {
            var p = Quiet();
            var e = Enemy(2, 0);
            var burn = Node<BuffEffectNode>(3200, p);
            var onEnd = Node<EventTriggerNode>(4160, p);
            burn.AttachChildNode(onEnd);
            onEnd.AttachChildNode(Node<BuffEffectNode>(3300, p));
            burn.Effect(p, new List<Actor> { e });
            Game.Frames(150);
            Assert.IsType<AbnormalBuff>(Assert.Single(e.BuffList));
            Game.Frames(90);
            Assert.IsType<MoveSpeedDown>(Assert.Single(e.BuffList));
        }

        /// <summary>
        /// Effect 4170 under diffuse 2100 buffs only the enemy at (2,0.3), not those at (0,2) or
        /// (-2,0). Effect 4180 slows the enemy behind. With Unity's random seeded to 1, its area_2
        /// holds 7 units 40 frames later.
        /// </summary>
        [Fact]
        public void RectangleArea_HitsOnlyInside_CircleSampledAreaGetsItsRings()
        {
            var p = Quiet();
            var inside = Enemy(2, 0.3f);
            var beside = Enemy(0, 2);
            var behind = Enemy(-2, 0);
            var wall = Node<DiffuseTriggerNode>(2100, p);
            wall.AttachChildNode(Node<BuffEffectNode>(4170, p));
            wall.Trigger(p);
            Assert.Single(inside.BuffList);
            Assert.Empty(beside.BuffList);
            Assert.Empty(behind.BuffList);
            var field = Node<DiffuseTriggerNode>(2100, p);
            field.AttachChildNode(Node<BuffEffectNode>(4180, p));
            // The rings' points are jittered at random and those pushed outside are dropped.
            UnityEngine.Random.InitState(1);
            field.Trigger(p);
            Assert.IsType<MoveSpeedDown>(Assert.Single(behind.BuffList));
            Game.Frames(40);
            var area = MapScene.NotDestoryTran.GetComponentsInChildren<AreaEffect>().Single(a => a.name.StartsWith("area_2"));
            Assert.Equal(7, area.AreaUnitEffects.Count);
        }

        /// <summary>
        /// Haste 4190 under diffuse 2100 and under aura 2200 puts two GainBuffs on the player and
        /// spawns one area_1 and one aura_1. An aura_1 taken from the pool and started with Init(5,
        /// 1) then shows alpha 0.4 for a setting of 4 with auto alpha off.
        /// </summary>
        [Fact]
        public void HasteUnderDiffuseAndAura_SpawnsItsAreaAndAura_HastesThePlayer()
        {
            var p = Quiet();
            foreach (var parent in new[] { 2100, 2200 })
            {
                var trigger = Node<DiffuseTriggerNode>(parent, p);
                trigger.AttachChildNode(Node<BuffEffectNode>(4190, p));
                trigger.Trigger(p);
            }
            Assert.Equal(2, p.BuffList.Count(b => b is GainBuff));
            var names = MapScene.NotDestoryTran.GetComponentsInChildren<AreaEffect>().Select(a => a.name).ToArray();
            Assert.Contains(names, n => n.StartsWith("area_1"));
            Assert.Contains(names, n => n.StartsWith("aura_1"));
            var bare = GroupObjectPool<AreaEffect>.I.Get("aura_1");
            bare.Init(5, 1); // an aura area without a skill follows the alpha setting too
            GameDataManager.Instance.SetAutoEffectAlpha(false);
            GameDataManager.Instance.SetEffectAlpha(4);
            Assert.Equal(0.4f, bare.GetComponentInChildren<SpriteRenderer>().color.a, 3);
        }

        /// <summary>
        /// Character 2's starting brain holds aura 2200 with child 3300 in slot 1. After 65 frames
        /// its aura_1 exists, and 2 frames after the player moves to (2,1) the aura sits at
        /// (2,1,0).
        /// </summary>
        [Fact]
        public void WarlockAura_FiresItsChild_MovesWithTheWarlock()
        {
            var p = Game.NewRun(Difficulty.Easy, 2);
            var aura = p.Brains[0].GetChildNode[1];
            Assert.Equal((2200, 3300), (aura.ID, aura.GetChildNode[0].ID));
            Game.Frames(65);
            var area = MapScene.NotDestoryTran.GetComponentsInChildren<AreaEffect>().First(a => a.name.StartsWith("aura_1"));
            p.Pos = new Vector2(2, 1);
            Game.Frames(2);
            Assert.Equal(new Vector3(2, 1, 0), area.transform.position);
        }
    }
}
