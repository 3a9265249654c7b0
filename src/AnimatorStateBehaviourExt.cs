/*
 * Adds an extension method so callers can write animator.Regist(type, cb); it forwards both
 * arguments unchanged to AnimatorStateBehaviour.Regist.
 */
using System;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Extension form of AnimatorStateBehaviour.Regist: animator.Regist(type, cb).
    /// </summary>
    public static class AnimatorStateBehaviourExt
    {
        public static void Regist(this Animator animator, AnimatorStateBehaviour.StateType type, Action<AnimatorStateInfo, int> cb)
        {
            AnimatorStateBehaviour.Regist(animator, type, cb);
        }
    }
}
