/*
 * Contract for a trigger that a sender fires at a Vector3 position.
 */
using UnityEngine;

namespace Dradavio
{
    public interface IIntervalPosTrigger
    {
        void TriggerWithPos(Actor sender, Vector3 pos);
    }
}
