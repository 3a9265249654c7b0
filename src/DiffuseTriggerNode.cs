using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Area (diffuse) or aura trigger: fires its effect children, which spread over Range, as an interval
    /// trigger does, but a position report reaches every child that takes a position.
    /// </summary>
    public class DiffuseTriggerNode : IntervalTriggerNode
    {
        public bool IsAura => NodeType == EnumNodeType.Aura;

        public override void TriggerWithPos(Actor sender, Vector3 pos)
        {
            if (BattleEnd) return;
            foreach (var e in GetTrigggerChildNodes<IEffectWithPos>())
            {
                e.Effect(sender, pos);
            }
        }
    }
}
