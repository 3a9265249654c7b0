using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The battle's live skills: beams with their scene objects and hits, areas and auras (AreaEffect), the
    /// melee fans the scene answers, the buffs (BuffManager) and the interval timers (GameObjCount) of the
    /// objects whose node has interval-trigger children. Runs on the game's update loop from the first effect
    /// node's StartEffect until the map is gone.
    /// </summary>
    public class SkillManager : SingletonObj<SkillManager>, IUpdate
    {
        /// <summary>
        /// An actor this close to a beam's line is crossed by it.
        /// </summary>
        public const float BeamWidth = 0.6f;
        /// <summary>
        /// The no-logic effect a melee attack shows where it strikes (CsvActorEffect name).
        /// </summary>
        public const string MeleeEffect = "slash";

        public List<BeamSkill> Beams { get; } = new List<BeamSkill>();
        public List<AreaSkill> AreaSkills { get; } = new List<AreaSkill>();
        public List<GameObjCount> Timers { get; } = new List<GameObjCount>();

        private EventHub hub;
        private GameDriver driver;

        public void Begin()
        {
            if (hub == SingletonObj<EventHub>.I && driver == GameDriver.I) return;
            Stop();
            hub = SingletonObj<EventHub>.I;
            driver = GameDriver.I;
            hub.OnMeleeAttack += OnMeleeAttack;
            hub.OnAreaEffectHitActors += OnAreaEffectHitActors;
            hub.OnRemoveActorBuffObj += ReleaseTimerOf;
            hub.OnRemoveAreaObj += ReleaseTimerOf;
            hub.OnEffectAlphaUpdated += SingletonObj<BuffManager>.I.SetAlphaEffect;
            hub.OnClearBattleEffect += Clear;
            driver.RegUpdate(this);
        }

        private void Stop()
        {
            Clear();
            if (hub != null)
            {
                hub.OnMeleeAttack -= OnMeleeAttack;
                hub.OnAreaEffectHitActors -= OnAreaEffectHitActors;
                hub.OnRemoveActorBuffObj -= ReleaseTimerOf;
                hub.OnRemoveAreaObj -= ReleaseTimerOf;
                hub.OnEffectAlphaUpdated -= SingletonObj<BuffManager>.I.SetAlphaEffect;
                hub.OnClearBattleEffect -= Clear;
            }
            if (driver != null) driver.RegUpdate(this, false);
            hub = null;
            driver = null;
        }

        /// <summary>
        /// Battle effects end: beams go, the area list empties (the areas release themselves), buffs come off
        /// without events, timers go back to their pools.
        /// </summary>
        private void Clear()
        {
            foreach (var beam in Beams.ToArray())
            {
                RemoveBeamSkill(beam);
            }
            AreaSkills.Clear();
            SingletonObj<BuffManager>.I.Clear();
            foreach (var t in Timers)
            {
                GameObjCount.Release(t);
            }
            Timers.Clear();
        }

        public void OnUpdate(float dt)
        {
            if (MapSceneManager.CurMapScene == null)
            {
                Stop();
                return;
            }
            foreach (var beam in Beams.ToArray())
            {
                if (!beam.OnUpdate(dt)) RemoveBeamSkill(beam);
                else if (beam.HitDue(dt)) hub.NotifyBeamHitActors(beam, ActorsOnBeam(beam));
            }
            SingletonObj<BuffManager>.I.OnUpdate(dt);
            foreach (var t in Timers.ToArray())
            {
                if (!Timers.Contains(t)) continue;
                if (t.NeedUpDate)
                {
                    // The tree round the timed node changed: time its interval children as they are now.
                    t.NeedUpDate = false;
                    t.ClearCount();
                    AddInterNodes(t);
                }
                t.UpDate(dt);
            }
        }

        // ---- beams ----

        public void AddBeam(BeamSkill beam)
        {
            Beams.Add(beam);
            var obj = new GameObject("Beam_" + beam.BeamID).AddComponent<BeamObj>();
            obj.transform.SetParent(MapSceneManager.CurMapScene?.transform, false);
            obj.m_start = beam.Start;
            obj.m_end = beam.End;
            beam.Obj = obj;
            AddTimer<BeamWithTimeCount>(beam.ReleaseNode, beam.Releaser, obj);
        }

        public void RemoveBeamSkill(BeamSkill beam)
        {
            if (!Beams.Remove(beam)) return;
            ReleaseTimerOf(beam.Obj);
            if (beam.Obj != null) Object.Destroy(beam.Obj.gameObject);
            SingletonObj<EventHub>.I.NotifyRemoveBeam(beam);
        }

        /// <summary>
        /// Living actors (the releaser aside) within BeamWidth of the line between the beam's ends.
        /// </summary>
        private static List<Actor> ActorsOnBeam(BeamSkill beam)
        {
            var list = new List<Actor>();
            Vector2 a = beam.Start.position, ab = (Vector2)beam.End.position - a;
            foreach (var kv in MapSceneManager.CurMapScene.ActorDic)
            {
                var actor = kv.Value == null ? null : kv.Value.Actor;
                if (actor == null || actor.IsDead() || actor == beam.Releaser) continue;
                float t = ab.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(actor.Pos - a, ab) / ab.sqrMagnitude);
                if ((a + ab * t - actor.Pos).magnitude <= BeamWidth) list.Add(actor);
            }
            return list;
        }

        // ---- areas ----

        /// <summary>
        /// effectName: the AreaEffect prefab group (Effect/Area/&lt;name&gt;).
        /// </summary>
        public void AddAreaSkill(AreaSkill skill, string effectName)
        {
            AreaSkills.Add(skill);
            var area = GroupObjectPool<AreaEffect>.I.Get(effectName);
            if (area == null) return;
            area.transform.position = skill.FollowTrans != null ? skill.FollowTrans.position : skill.Pos;
            area.Init(skill);
            AddTimer<AreaWithTimeCount>(skill.ReleaseNode, skill.Releaser, area);
        }

        public void RemoveAreaSkill(AreaSkill skill)
        {
            AreaSkills.Remove(skill);
        }

        /// <summary>
        /// The actors inside an area get its node's buff (those the node may affect).
        /// </summary>
        private void OnAreaEffectHitActors(AreaSkill skill, List<Actor> actors)
        {
            if (skill.PreUnEffect || !(skill.ReleaseNode is BuffEffectNode node) || node.BattleEnd) return;
            foreach (var a in actors)
            {
                if (node.CanEffectActor(skill.Releaser, a)) SkillNodeEx.CreateAndAddBuff(node, skill.BuffId, a, skill.Releaser, node.Duration, node.Maxlayer, 1);
            }
        }

        // ---- melee ----

        /// <summary>
        /// The scene's answer to a melee attack: the living actors in the node's fan (Angle wide, Range deep,
        /// plus the actor's size) round pos along dir; the strike shows a short effect there.
        /// </summary>
        private void OnMeleeAttack(MeleeEffectNode node, Actor sender, Vector3 dir, Vector3 pos)
        {
            var scene = MapSceneManager.CurMapScene;
            if (scene == null) return;
            float range = node.Range(sender), cos = node.Angle <= 0 || node.Angle >= 360 ? -1 : Mathf.Cos(node.Angle / 2 * Mathf.Deg2Rad);
            Vector2 at = pos, aim = ((Vector2)dir).normalized;
            var hits = new List<Actor>();
            foreach (var kv in scene.ActorDic)
            {
                var a = kv.Value == null ? null : kv.Value.Actor;
                if (a == null || a == sender || a.IsDead()) continue;
                var d = a.Pos - at;
                if (d.magnitude > range + (a.Csv == null ? 0 : a.Csv.size)) continue;
                if (d.sqrMagnitude > 0 && Vector2.Dot(d.normalized, aim) < cos) continue;
                hits.Add(a);
            }
            if (CsvManager.Instance.GetActorEffect(MeleeEffect) != null)
            {
                var ctrl = ObjectPool<ActorEffectCtrl>.I.Get();
                ctrl.transform.position = pos + dir.normalized * (range / 2);
                ctrl.InitActorEffectWithOutBuffSkill(MeleeEffect, new Rect(-0.5f, -0.5f, 1, 1), null);
            }
            hub.NotifyMeleeHitActors(node, sender, hits);
        }

        // ---- interval timers ----

        /// <summary>
        /// A timer of type T on obj when node has interval-trigger children; it reports each child's interval
        /// to node (GameObjCount) until obj goes.
        /// </summary>
        public void AddTimer<T>(SkillNode node, Actor sender, MonoBehaviour obj) where T : GameObjCount
        {
            if (node == null || obj == null || IntervalChildren(node, sender).Count == 0) return;
            var t = ObjectPool<T>.I.Get();
            t.reportNode = node;
            t.sender = sender;
            t.MonoObj = obj;
            AddInterNodes(t);
            Timers.Add(t);
        }

        private static List<SkillNode> IntervalChildren(SkillNode node, Actor sender) =>
            new List<SkillNode>(node.GetChildNode).FindAll(c => (c is IIntervalPosTrigger || c is IIntervalTransTrigger) && c.GetInterval(sender) > 0);

        private static void AddInterNodes(GameObjCount t)
        {
            foreach (var c in IntervalChildren(t.reportNode, t.sender))
            {
                t.AddInterNode(c);
            }
        }

        private void ReleaseTimerOf(MonoBehaviour obj)
        {
            if (obj is null) return;
            var t = Timers.Find(x => x.MonoObj == obj);
            if (t == null) return;
            Timers.Remove(t);
            GameObjCount.Release(t);
        }
    }
}
