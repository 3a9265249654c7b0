/*
 * Contract for an effect a sender applies at a world position.
 */
using UnityEngine;

namespace Dradavio
{
    public interface IEffectWithPos
    {
        void Effect(Actor sender, Vector3 pos);
    }
}
