/*
 * Routes animator state enter and exit events to callbacks kept per Animator. Regist appends a
 * (type, callback) pair to that animator's list. When a state carrying this behaviour enters or
 * exits, Fire runs every callback of the matching type in registration order. Nothing here removes
 * a callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Attached to animator states in the controller; forwards their enter/exit to the callbacks
    /// registered for that animator with Regist (or animator.Regist, AnimatorStateBehaviourExt).
    /// </summary>
    public class AnimatorStateBehaviour : StateMachineBehaviour
    {
        public enum StateType
        {
            OnStateEnter,
            OnStateExit,
        }

        /// <summary>
        /// A weak table, so an Animator's list is dropped once that Animator object is garbage
        /// collected, and the table itself does not keep the animator alive.
        /// </summary>
        private static readonly ConditionalWeakTable<Animator, List<(StateType type, Action<AnimatorStateInfo, int> cb)>> callbacks =
            new ConditionalWeakTable<Animator, List<(StateType, Action<AnimatorStateInfo, int>)>>();

        /// <summary>
        /// Registering the same callback twice makes it fire twice per event.
        /// </summary>
        public static void Regist(Animator animator, StateType type, Action<AnimatorStateInfo, int> cb)
        {
            callbacks.GetOrCreateValue(animator).Add((type, cb));
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Fire(animator, StateType.OnStateEnter, stateInfo, layerIndex);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Fire(animator, StateType.OnStateExit, stateInfo, layerIndex);
        }

        private static void Fire(Animator animator, StateType type, AnimatorStateInfo info, int layer)
        {
            if (!callbacks.TryGetValue(animator, out var list))
            {
                return;
            }
            // Iterates a copy, so a callback may Regist on the same animator without breaking the
            // loop; callbacks added that way first run on the next event.
            foreach (var (t, cb) in list.ToArray())
            {
                if (t == type)
                {
                    cb(info, layer);
                }
            }
        }
    }
}
