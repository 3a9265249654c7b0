/*
 * Turns a melee effect into attack notifications on the hub, each with a position and a direction:
 * one per target or per given position, plus an opposite one for the two-point fan entry type. The
 * direction comes from the room data's GetAttackDir, except for the self-centre entry type, which
 * always uses up. Damage comes later, when OnMeleeHitActors receives hits for this node. It
 * rebroadcasts them, filters them with CanHitActor, fires Hit triggers, then resolves damage and
 * plays a hit sound for each target.
 */
using Swift;
using UnityEngine;

namespace Dradavio
{
    using System.Collections.Generic;
    using System.Linq;
    //近战效果节点
    //1.近战伤害
    //2.扇形伤害
    /// <summary>
    /// Notifies melee attacks in a direction; damage is applied later when the hub reports hits
    /// back to this node.
    /// </summary>
    public class MeleeEffectNode : SkillEffectNode, INoActorEffect, IActorEffect, IEffectWithPos
    {
        public float Angle;//角度(计算旋转时用)
        protected override void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);
            Angle = csv.GetFanAngle(this, srand);
        }

        public void Effect(Actor sender)
        {
            // The cast picks the list overload, where a null list stands for the sender alone.
            Effect(sender, (IList<Actor>)null);
        }

        public void Effect(Actor sender, IList<Actor> targtes)
        {
            if (targtes == null)
                targtes = new List<Actor>() { sender };

            MapRoomData roomData = MapSceneManager.CurMapScene.MapRoomData;
            // The skill is released once per call, before any target is handled.
            ReleaseSkill(sender);
            foreach (var target in targtes)
            {
                // Each attack is placed at the target's position and aimed by the room data,
                // except for the self-centre type, which aims up.
                if (CsvSkillNode.entry != (int)EnumSkillType.FXTabel_SelfCenter)
                    Effect(sender, target, target.Pos.ToV3(), roomData.GetAttackDir(sender,
                        target.Pos.ToV3(),
                        CsvSkillNode.attacklogic,
                        null,
                        a => a != target));
                else
                    Effect(sender, target, target.Pos.ToV3(), Vector2.up);
            }
        }

        public void Effect(Actor sender, Vector3 pos)
        {
            ReleaseSkill(sender);
            MapRoomData roomData = MapSceneManager.CurMapScene.MapRoomData;
            if (CsvSkillNode.entry != (int)EnumSkillType.FXTabel_SelfCenter)
                Effect(sender, sender, pos, roomData.GetAttackDir(sender, pos, CsvSkillNode.attacklogic));
            else
                Effect(sender, sender, pos, Vector2.up);
        }
        private void Effect(Actor sender, Actor follow, Vector3 pos, Vector3 dir)
        {
            // CheckMeleeCanAdd can refuse this node, and then no notification is sent at all.
            if (BattleEnd || !MapSceneManager.CurMapScene.CheckMeleeCanAdd(this))
                return;

            // A zero direction becomes up, so the hub always gets a direction. Vector2.up converts
            // to (0, 1, 0).
            if (dir == Vector3.zero) dir = Vector3.up;
            SingletonObj<EventHub>.I.NotifyMeleeAttack(this, sender, dir, pos);
            // The two-point fan type sends a second attack from the same position in the opposite
            // direction.
            if (CsvSkillNode.entry == (int)EnumSkillType.FXTabel_BetweenTwoPointsFan)
            {
                //双向近战
                SingletonObj<EventHub>.I.NotifyMeleeAttack(this, sender, -dir, pos);
            }
        }

        public override void StartEffect()
        {
            base.StartEffect();
            SingletonObj<EventHub>.I.OnMeleeHitActors += OnMeleeHitActors;
        }

        private void OnMeleeHitActors(MeleeEffectNode node, Actor atker, List<Actor> targets)
        {
            if (node != this) return;

            // The rebroadcast carries every reported actor, before CanHitActor filters them.
            SingletonObj<EventHub>.I.NotifyOnSkillNodeHitActors(node, atker, targets);

            var trueTargets = targets.Where(a => CanHitActor(atker, a)).ToList();
            // 触发hit事件
            foreach (var trigger in GetTrigggerChildNodes<IActorEventTrigger>())
            {
                // Hit triggers get the filtered list and still fire when it is empty.
                trigger.TriggerEvent(atker, NodeEvent.Hit, trueTargets);
            }

            foreach (var target in trueTargets)
            {
                ResolvesDamage(atker, target);
                SoundManager.Instance.PlayHitSE(this, target);
            }
        }
        public override void EndEffect()
        {
            base.EndEffect();
            SingletonObj<EventHub>.I.OnMeleeHitActors -= OnMeleeHitActors;
        }
    }
}
