/*
 * Contract for a trigger that a sender fires at a given Transform.
 */
using UnityEngine;

namespace Dradavio
{
    public interface IIntervalTransTrigger
    {
        void TriggerWithTrans(Actor sender, Transform trans);
    }
}
