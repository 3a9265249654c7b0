using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Summon effect node: a release makes a summoned actor (the row's actor_id, one at a time) the node's range
    /// away from its releaser. The summon's OrganObj (on its view, set by the row's organ) follows the releaser,
    /// and its timer (ActorWithTimeCount) fires the node's interval-trigger children from the summon.
    /// </summary>
    public class SummonEffectNode : SkillEffectNode, INoActorEffect
    {
        private Actor summon;

        public void Effect(Actor sender)
        {
            var scene = MapSceneManager.CurMapScene;
            var owner = scene == null ? null : scene.GetActorObj(sender);
            if (BattleEnd || owner == null || summon != null && summon.Map != null) return;
            ReleaseSkill(sender);
            summon = SingletonObj<ActorManager>.I.Spawn(CsvSkillNode.actor_id, sender.Pos + Vector2.right * Range(sender));
            if (summon == null) return;
            summon.Team = sender.Team;
            summon.SummonEffectNode = this;
            var obj = scene.GetActorObj(summon);
            var organ = obj.GetComponent<OrganObj>();
            if (organ != null)
            {
                organ.Init(owner.GetComponentInChildren<Animator>(), sender, this, CsvManager.Instance.GetCsvSkillNodeEffect(CsvSkillNode.organ));
                organ.SetFollower(owner);
            }
            SingletonObj<SkillManager>.I.AddTimer<ActorWithTimeCount>(this, summon, obj);
        }

        public override void StartEffect()
        {
            base.StartEffect();
            SingletonObj<EventHub>.I.OnGameobjectReportActor += OnGameobjectReportActor;
        }

        public override void EndEffect()
        {
            base.EndEffect();
            SingletonObj<EventHub>.I.OnGameobjectReportActor -= OnGameobjectReportActor;
            // The summon ends with its node: it leaves the map as a removed actor does.
            SingletonObj<ActorManager>.I.RemoveActor(summon, "skill");
            summon = null;
        }

        /// <summary>
        /// The summon's timer: the child whose interval ran out fires from where the summon stands.
        /// </summary>
        private void OnGameobjectReportActor(SkillNode reportNode, SkillNode intervalNode, Actor sender, ActorObj obj)
        {
            if (BattleEnd || reportNode != this || obj == null) return;
            (intervalNode as IIntervalPosTrigger)?.TriggerWithPos(sender, obj.transform.position);
            (intervalNode as IIntervalTransTrigger)?.TriggerWithTrans(sender, obj.transform);
        }
    }
}
