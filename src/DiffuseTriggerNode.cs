using UnityEngine;

namespace Dradavio
{
    // Area (diffuse) or aura trigger: fires its effect children, which spread over Range.
    public class DiffuseTriggerNode : SkillNode, INoActorTrigger, IIntervalPosTrigger, IIntervalTransTrigger
    {
        public bool IsAura => NodeType == EnumNodeType.Aura;

        public void Trigger(Actor sender)
        {
            if (BattleEnd) return;
            foreach (var e in GetTrigggerChildNodes<INoActorEffect>()) e.Effect(sender);
        }

        public void TriggerWithPos(Actor sender, Vector3 pos)
        {
            if (BattleEnd) return;
            foreach (var e in GetTrigggerChildNodes<IEffectWithPos>()) e.Effect(sender, pos);
        }

        public void TriggerWithTrans(Actor sender, Transform trans)
        {
            if (BattleEnd) return;
            foreach (var e in GetTrigggerChildNodes<IEffectWithTrans>()) e.Effect(sender, trans);
        }
    }
}
