/*
 * Contract for an effect a sender applies at a given Transform.
 */
using UnityEngine;

namespace Dradavio
{
    public interface IEffectWithTrans
    {
        void Effect(Actor sender, Transform trans);
    }
}
