/*
 * Contract for reacting to a NodeEvent from a sender with its target actors.
 */
using System.Collections.Generic;

namespace Dradavio
{
    public interface IActorEventTrigger
    {
        void TriggerEvent(Actor sender, NodeEvent e, List<Actor> targets);
    }
}
