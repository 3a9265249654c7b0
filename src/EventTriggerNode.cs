using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// Fires its effect children on the targets of one event of its parent effect node (csv trigger_event:
    /// Hit, ActorDead or BuffEnd).
    /// </summary>
    public class EventTriggerNode : SkillNode, IActorEventTrigger
    {
        public void TriggerEvent(Actor sender, NodeEvent e, List<Actor> targets)
        {
            if (BattleEnd || e != CsvSkillNode.trigger_event || targets == null || targets.Count == 0) return;
            foreach (var c in GetTrigggerChildNodes<IActorEffect>())
            {
                c.Effect(sender, targets);
            }
        }
    }
}
