/*
 * Creates beams from a start transform to each living actor within CheckRange that passes the
 * LinkType filter, and records each beam both in BeamSkills and with SkillManager. The three
 * Effect overloads differ only in what serves as the start: the sender's scene object, a given
 * transform, or each listed target's scene object. StartEffect subscribes to hub events: hit
 * reports damage enemies for beams this node owns, removal reports drop the beam from the list,
 * and interval reports fire matching child triggers at both beam ends. EndEffect unsubscribes and
 * removes every tracked beam, so hits only resolve between StartEffect and EndEffect.
 */
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    //光束效果
    /// <summary>
    /// Links beams from a start transform to every living actor in range that matches LinkType,
    /// tracking them in BeamSkills for hit and removal events.
    /// </summary>
    public class BeamEffectNode : SkillEffectNode, INoActorEffect, IActorEffect, IEffectWithTrans
    {
        public int BeamID;
        public float CheckRange;//检查范围
        public EnumBeamLinkType LinkType;
        public float MaxlinkRange;
        /// <summary>
        /// CheckRange is set equal to MaxlinkRange here, and CreateBeam tests distances against
        /// CheckRange.
        /// </summary>
        protected override void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);
            LinkType = csv.link_type;
            MaxlinkRange = SkillNodeCsvEx.GetMaxLinkRange(this, srand);
            CheckRange = MaxlinkRange;
            BeamID = csv.beam_id;
        }

        public void Effect(Actor sender)
        {
            //由技能触发 创建技能
            if (sender == null || sender.Map == null || MapSceneManager.CurMapScene == null) return;
            var obj = MapSceneManager.CurMapScene.GetActorObj(sender);
            if (obj == null) return;

            // ReleaseSkill runs before any beam is made, even if no actor ends up in range.
            ReleaseSkill(sender);
            CreateBeam(sender, obj.transform);
        }

        public void Effect(Actor sender, Transform trans)
        {
            //直接创建技能
            if (trans == null) return;
            ReleaseSkill(sender);
            CreateBeam(sender, trans);
        }

        /// <summary>
        /// Unlike the other two overloads this one never calls ReleaseSkill, and each target's own
        /// transform becomes a start point, so beams fan out from every listed target.
        /// </summary>
        public void Effect(Actor sender, IList<Actor> targtes)
        {
            if (sender == null || sender.Map == null || MapSceneManager.CurMapScene == null)
                return;
            foreach (var target in targtes)
            {
                ActorObj targetObj = MapSceneManager.CurMapScene.GetActorObj(target);
                // A target without a scene object is skipped; the rest of the list still gets beams.
                if (targetObj == null) continue;
                CreateBeam(sender, targetObj.transform);
            }
        }

        /// <summary>
        /// Beams made by this node that are still alive. OnRemoveBeam shrinks it, EndEffect empties
        /// it, and hit reports for beams not in it are ignored.
        /// </summary>
        public List<BeamSkill> BeamSkills = new List<BeamSkill>();
        private void CreateBeam(Actor sender, Transform start)
        {
            if (start == null || MapSceneManager.CurMapScene == null) return;
            foreach (var pair in MapSceneManager.CurMapScene.ActorDic)
            {
                ActorObj target = pair.Value;
                if (target.Actor.State != ActorState.Alive) continue;
                // The test is strictly less than. With CheckRange 5, an actor exactly 5 away is
                // skipped. Distance runs from the start's world position to the actor's logical
                // Pos.
                if (Vector3.Distance(start.position, target.Actor.Pos.ToV3()) >= CheckRange) continue;
                if (!CheckActorCanLink(target.Actor, sender)) continue;
                //过滤重复
                bool find = false;
                // A live beam that already links both this start and this target blocks a second
                // one, so repeated Effect calls for the same pair add nothing while the first beam
                // lasts.
                foreach (var skill in BeamSkills)
                {
                    if (skill.CheckIsLinkedPoint(start) && skill.CheckIsLinkedPoint(target.transform))
                    {
                        find = true;
                        break;
                    }
                }
                if (find) continue;
                var beamSkill = new BeamSkill
                {
                    BeamID = BeamID
                };
                // The beam gets this node as owner and this node's Duration as its lifetime.
                beamSkill.SetSkillNode(this, start, target.transform, sender, Duration);
                BeamSkills.Add(beamSkill);
                // The beam is also handed to SkillManager. EndEffect later takes it back out
                // through RemoveBeamSkill.
                SingletonObj<SkillManager>.I.AddBeam(beamSkill);
            }
        }
        /// <summary>
        /// Returns whether an actor qualifies under LinkType. Any type not listed returns false, so
        /// it links nothing. Only HealthEnemy uses sender.
        /// </summary>
        private bool CheckActorCanLink(Actor actor, Actor sender)
        {

            switch (LinkType)
            {
                case EnumBeamLinkType.Summon:
                    return actor.SummonEffectNode != null;
                case EnumBeamLinkType.DamageMove:
                    // A MoveSpeedDown buff or the chill state is enough. Either one qualifies the
                    // actor.
                    return SingletonObj<BuffManager>.I.CheckActorBuffExit<MoveSpeedDown>(actor, out var _) || actor.IsChillState;
                case EnumBeamLinkType.Buff:
                    foreach (var buff in actor.Buffs)
                    {
                        if (buff is GainBuff) return true;
                    }
                    return false;
                case EnumBeamLinkType.DeBuff:
                    foreach (var buff in actor.Buffs)
                    {
                        if (buff is AbnormalBuff) return true;
                    }
                    return false;
                case EnumBeamLinkType.BossOrEditorElite:
                    return actor.Csv.IsEliteOrBoss();
                case EnumBeamLinkType.Supplies:
                    return actor.SuppliesEffectNode != null;
                case EnumBeamLinkType.HealthEnemy:
                    if (sender == null)
                        return false;
                    // The actor must be an enemy of the sender's team and have an HP scale of
                    // exactly 1, so an actor at 0.99 is excluded.
                    return actor.Team.IsEnemyEach(sender.Team) && actor.GetHPScale == 1;
                default: return false;
            }
        }
        public override void StartEffect()
        {
            base.StartEffect();
            SingletonObj<EventHub>.I.OnBeamHitActors += OnBeamHitActors;
            SingletonObj<EventHub>.I.OnRemoveBeam += OnRemoveBeam;
            SingletonObj<EventHub>.I.OnGameobjectReportBeam += OnGameobjectReportBeam;
        }

        /// <summary>
        /// Fires only the child trigger that matches intevalNode, twice: at the beam's start and
        /// then at its end. Position triggers get world positions, and transform triggers get the
        /// transforms themselves.
        /// </summary>
        private void OnGameobjectReportBeam(SkillNode reportNode, SkillNode intevalNode, Actor sender, BeamObj beam)
        {
            if (BattleEnd) return;
            if (reportNode != this) return;
            foreach (var trigger in GetTrigggerChildNodes<IIntervalPosTrigger>())
            {
                if (trigger == intevalNode)
                {
                    trigger.TriggerWithPos(sender, beam.m_start.position);
                    trigger.TriggerWithPos(sender, beam.m_end.position);
                }
            }
            foreach (var trigger in GetTrigggerChildNodes<IIntervalTransTrigger>())
            {
                if (trigger == intevalNode)
                {
                    trigger.TriggerWithTrans(sender, beam.m_start);
                    trigger.TriggerWithTrans(sender, beam.m_end);
                }
            }
        }

        private void OnRemoveBeam(BeamSkill beamSkill)
        {
            if (BattleEnd) return;
            // List.Remove does nothing if the beam is not in this node's list.
            BeamSkills.Remove(beamSkill);
        }

        private void OnBeamHitActors(BeamSkill beamSkill, List<Actor> targets)
        {
            if (BattleEnd) return;
            // The hub sends every beam's hits to every subscriber, so this check limits damage to
            // beams this node created.
            if (!BeamSkills.Contains(beamSkill)) return;
            foreach (var target in targets)
            {
                // Only enemies of the beam's releaser take damage. Other actors the beam touches
                // are ignored.
                if (beamSkill.Releaser.IsEnemy(target))
                {
                    ResolvesDamage(beamSkill.Releaser, target);
                }
            }
        }

        public override void EndEffect()
        {
            base.EndEffect();
            SingletonObj<EventHub>.I.OnBeamHitActors -= OnBeamHitActors;
            SingletonObj<EventHub>.I.OnRemoveBeam -= OnRemoveBeam;
            SingletonObj<EventHub>.I.OnGameobjectReportBeam -= OnGameobjectReportBeam;
            // Iterates over a copy, so any change to BeamSkills during RemoveBeamSkill cannot
            // break the loop.
            foreach (var skill in BeamSkills.ToArray())
            {
                SingletonObj<SkillManager>.I.RemoveBeamSkill(skill);
            }
            // The removal handler is already unsubscribed, so the list has to be cleared here by
            // hand.
            BeamSkills.Clear();
        }
    }
}
