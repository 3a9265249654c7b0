using System.Collections.Generic;
using Dradavio;
using UnityEngine;

namespace AnimationDradavio
{
    /// <summary>
    /// Plays states on an Animator for AnimationStatesManager and raises EventHub.OnDieAnimationEnd(uid)
    /// once the Die state has played out (or at once when the animator has no Die state).
    /// </summary>
    public class AnimatorMachine : MonoBehaviour
    {
        public string UID { get; private set; }
        public string CurState { get; private set; }
        private Animator animator;
        private bool ignoreFreeze;
        private int playFrame;
        private bool waitDie;
        private bool seenDie;

        public void Init(string uid, Animator ani)
        {
            UID = uid;
            animator = ani;
        }

        public void SetState(string state, Dictionary<string, object> flags)
        {
            CurState = state;
            ignoreFreeze = flags != null && flags.ContainsKey(AnimationStateAddFlag.IgnoreFreeze);
            playFrame = Time.frameCount;
            waitDie = state == AnimationStateName.Die;
            seenDie = false;
            if (animator == null)
            {
                return;
            }
            if (ignoreFreeze)
            {
                animator.speed = 1;
            }
            animator.Play(state);
        }

        void Update()
        {
            if (!waitDie)
            {
                return;
            }
            bool frozen = GameDriver.I != null && GameDriver.I.TimeFreeze;
            if (frozen && !ignoreFreeze)
            {
                return;
            }
            if (animator != null && ignoreFreeze)
            {
                animator.speed = 1;
            }
            // The animator switches on its next update: the state is given two frames to show
            // up; once seen, the machine waits for it to play out or be left.
            if (animator != null)
            {
                var info = animator.GetCurrentAnimatorStateInfo(0);
                if (info.IsName(CurState))
                {
                    seenDie = true;
                    if (info.normalizedTime < 1)
                    {
                        return;
                    }
                }
                else if (!seenDie && Time.frameCount <= playFrame + 1)
                {
                    return;
                }
            }
            waitDie = false;
            SingletonObj<EventHub>.I.NotifyDieAnimationEnd(UID);
        }
    }
}
