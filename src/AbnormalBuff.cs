using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// A harmful buff (goes on enemies): each tick hurts its owner by value per layer, resolved by the node
    /// that released it.
    /// </summary>
    public class AbnormalBuff : ActorBuff
    {
        protected override void Tick()
        {
            int damage = Mathf.RoundToInt(CsvActorBuff.value * Layer);
            if (damage > 0) SingletonObj<EventHub>.I.NotifyActorBuffResolveDamage(ReleaseNode, Releaser, Owner, damage);
        }
    }
}
