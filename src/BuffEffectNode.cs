/*
 * Gives the buff named by the CSV buff_id directly to actors, spawns an area skill at a position,
 * or attaches an aureole to a transform. Which one happens depends on the parent node and its
 * IsAura flag. CanEffectActor gates direct adds on the buff existing in the CSV table and on the
 * sender allowing it. StartEffect subscribes to hub events filtered to this node: buff damage goes
 * to ResolvesDamage, interval reports from buffs or areas fire the matching child trigger at that
 * object, and actor death or buff removal raise ActorDead or BuffEnd on the child event triggers.
 * EndEffect unsubscribes all five handlers.
 */
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    //添加buff的效果
    /// <summary>
    /// Applies a buff to targets, or spawns an area or aura carrying it, depending on the
    /// parent diffuse node's IsAura.
    /// </summary>
    public class BuffEffectNode : SkillEffectNode, IActorEffect, IEffectWithPos, INoActorEffect, IDynamicChangeRangeScale, IEffectWithTrans
    {
        public int Maxlayer;
        public float AtkUpScale;
        /// <summary>
        /// Both IsAreaEffect and IsAuraEffect are false when the parent is not a
        /// DiffuseTriggerNode.
        /// </summary>
        public bool IsAreaEffect => ParentNode is DiffuseTriggerNode diffuse && !diffuse.IsAura;

        public bool IsAuraEffect => ParentNode is DiffuseTriggerNode diffuse && diffuse.IsAura;

        public Dictionary<string, float> AnyProperty = new Dictionary<string, float>();
        EnumDynamicScaleType ScaleType;
        public EnumDynamicScaleType EnumDynamicScaleType { get => ScaleType; set => ScaleType = value; }
        protected override void SetCsvData_Internal(CsvSkillNode csv, SRandom srand)
        {
            base.SetCsvData_Internal(csv, srand);
            Maxlayer = csv.GetMaxLayer(this, srand);
        }

        /// <summary>
        /// Every allowed target gets the buff, and then the sender gets it too if allowed. A sender
        /// that also appears in the list is tried twice.
        /// </summary>
        public void Effect(Actor sender, IList<Actor> targtes)
        {
            if (BattleEnd) return;
            foreach (var target in targtes)
            {
                if (CanEffectActor(sender, target))
                    SkillNodeEx.CreateAndAddBuff(this, CsvSkillNode.buff_id, target, sender, Duration, Maxlayer, 1);
            }
            if (CanEffectActor(sender, sender))
                SkillNodeEx.CreateAndAddBuff(this, CsvSkillNode.buff_id, sender, sender, Duration, Maxlayer, 1);
        }

        public override bool CanEffectActor(Actor sender, Actor actor)
        {
            // A null sender is never allowed, which also blocks the self-buff in every overload.
            if (sender == null) return false;
            //造成buff的不存在
            if (CsvManager.Instance.GetCsvActorBuff(CsvSkillNode.buff_id) == null) return false;
            //是否可以添加buff
            if (!sender.CheckBuffCanAdd(actor, CsvSkillNode.buff_id))
                return false;
            return true;
        }
        public void Effect(Actor sender, Vector3 pos)
        {
            if (BattleEnd) return;
            // Only area mode spawns anything here. Otherwise the call just releases the skill. The
            // area radius comes from the parent's Range for this sender.
            if (IsAreaEffect)
                SkillNodeEx.CreateAreaskill(this, sender, pos, CsvSkillNode.buff_id, Duration, CsvSkillNode.areaeffect_id, ParentNode.Range(sender));
            ReleaseSkill(sender);
        }

        public void Effect(Actor sender)
        {
            if (BattleEnd) return;
            // Both parent types take the spawn path. A parent of type Aura that is not a
            // DiffuseTriggerNode has IsAuraEffect false, so it gets an area and not an aureole.
            if (ParentNode.NodeType == EnumNodeType.DiffuseTrigger ||
                ParentNode.NodeType == EnumNodeType.Aura)
            {
                if (IsAuraEffect)
                {
                    if (sender.Map == null) return;
                    var obj = MapSceneManager.CurMapScene.GetActorObj(sender);
                    if (obj == null) return;

                    // The aureole is attached to the sender's own scene object.
                    Effect(sender, obj.transform);
                }
                else
                    SkillNodeEx.CreateAreaskill(this, sender, sender.Pos.ToV3(), CsvSkillNode.buff_id, Duration, CsvSkillNode.areaeffect_id, ParentNode.Range(sender));
                ReleaseSkill(sender);
                return;
            }
            // Any other parent puts the buff on the sender itself, if CanEffectActor allows it.
            if (!CanEffectActor(sender, sender))
                return;
            SkillNodeEx.CreateAndAddBuff(this, CsvSkillNode.buff_id, sender, sender, Duration, Maxlayer, 1);
        }

        public void Effect(Actor sender, Transform trans)
        {
            // Returns silently unless aura mode is on and the transform is active in the
            // hierarchy. An inactive carrier gets no aureole.
            if (BattleEnd || trans == null || !IsAuraEffect || !trans.gameObject.activeInHierarchy) return;
            SkillNodeEx.CreateAureole(this, sender, trans, CsvSkillNode.buff_id, Duration, CsvSkillNode.aura_id, ParentNode.Range(sender));
            ReleaseSkill(sender);
        }
        /// <summary>
        /// The hub reports damage for every buff, so only reports naming this node pass the damage
        /// on, with the amount given.
        /// </summary>
        protected void ResolveBuffDamage(SkillNode node, Actor releaser, Actor target, int damage)
        {
            if (BattleEnd) return;
            if (node != this) return;
            ResolvesDamage(releaser, target, damage);
        }

        public override void StartEffect()
        {
            base.StartEffect();
            SingletonObj<EventHub>.I.OnActorDied += OnActorDied;
            SingletonObj<EventHub>.I.OnActorBuffResolveDamage += ResolveBuffDamage;
            SingletonObj<EventHub>.I.OnGameobjectReportBuff += OnGameobjectReportBuff;
            SingletonObj<EventHub>.I.OnGameobjectReportArea += OnGameobjectReportArea;
            SingletonObj<EventHub>.I.OnRemoveActorBuff += OnRemoveActorBuff;
        }

        private void OnGameobjectReportArea(SkillNode reportNode, SkillNode inervalNode, Actor sender, AreaEffect area)
        {
            if (BattleEnd) return;
            if (reportNode != this) return;
            foreach (var trigger in GetTrigggerChildNodes<IIntervalPosTrigger>())
            {
                if (trigger == inervalNode)
                    trigger.TriggerWithPos(sender, area.transform.position);
            }
            foreach (var trigger in GetTrigggerChildNodes<IIntervalTransTrigger>())
            {
                if (trigger == inervalNode)
                    trigger.TriggerWithTrans(sender, area.transform);
            }
        }

        private void OnGameobjectReportBuff(SkillNode reportNode, SkillNode inervalNode, Actor sender, ActorEffectCtrl buffObj)
        {
            if (BattleEnd) return;
            if (reportNode != this) return;
            foreach (var trigger in GetTrigggerChildNodes<IIntervalPosTrigger>())
            {
                if (trigger == inervalNode)
                    trigger.TriggerWithPos(sender, buffObj.transform.position);
            }
            foreach (var trigger in GetTrigggerChildNodes<IIntervalTransTrigger>())
            {
                if (trigger == inervalNode)
                    trigger.TriggerWithTrans(sender, buffObj.transform);
            }
        }

        /// <summary>
        /// Each buff on the dead actor that this node released fires ActorDead at every
        /// event-trigger child, using that buff's releaser. An actor holding two such buffs fires
        /// twice.
        /// </summary>
        private void OnActorDied(Actor obj, Actor attacker, SkillNode node)
        {
            if (BattleEnd) return;
            foreach (var buff in obj.Buffs)
            {
                if (buff.ReleaseNode == this)
                {
                    foreach (var trigger in GetTrigggerChildNodes<IActorEventTrigger>())
                    {
                        trigger.TriggerEvent(buff.Releaser, NodeEvent.ActorDead, new List<Actor> { obj });
                    }
                }
            }
        }

        /// <summary>
        /// BuffEnd names the buff's owner as the target and its releaser as the source.
        /// </summary>
        private void OnRemoveActorBuff(ActorBuff obj)
        {
            if (BattleEnd) return;
            if (obj.ReleaseNode != this) return;
            foreach (var trigg in GetTrigggerChildNodes<IActorEventTrigger>())
            {
                trigg.TriggerEvent(obj.Releaser, NodeEvent.BuffEnd, new List<Actor> { obj.Owner });
            }
        }

        public override void EndEffect()
        {
            base.EndEffect();
            SingletonObj<EventHub>.I.OnActorBuffResolveDamage -= ResolveBuffDamage;
            SingletonObj<EventHub>.I.OnGameobjectReportBuff -= OnGameobjectReportBuff;
            SingletonObj<EventHub>.I.OnGameobjectReportArea -= OnGameobjectReportArea;
            SingletonObj<EventHub>.I.OnActorDied -= OnActorDied;
            SingletonObj<EventHub>.I.OnRemoveActorBuff -= OnRemoveActorBuff;

        }

    }
}
