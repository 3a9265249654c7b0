using System;
using System.Collections.Generic;
using UnityEngine;

namespace AnimationDradavio
{
    /// <summary>
    /// Sits beside an Animator and turns its clips' animation events into actions. A clip event
    /// calls the method named after the AnimationMotionEvent member (e.g. "NotifySkillCal").
    /// </summary>
    public class ActorAnimationStateEventBroadcast : MonoBehaviour
    {
        private readonly Dictionary<AnimationMotionEvent, Action> actions = new Dictionary<AnimationMotionEvent, Action>();

        public void AddAction(AnimationMotionEvent e, Action a)
        {
            actions.TryGetValue(e, out var cur);
            actions[e] = cur + a;
        }

        /// <summary>
        /// Animation event
        /// </summary>
        public void NotifySkillCal()
        {
            if (actions.TryGetValue(AnimationMotionEvent.NotifySkillCal, out var a))
            {
                a?.Invoke();
            }
        }
    }
}
