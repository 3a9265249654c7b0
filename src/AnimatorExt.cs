using System.Collections.Generic;
using UnityEngine;

namespace AnimationDradavio
{
    public static class AnimatorExt
    {
        /// <summary>
        /// Name of the clip whose state is playing on layer 0, or null. With an override
        /// controller the original clip names (the state names) count too.
        /// </summary>
        public static string GetCurAniName(this Animator animator)
        {
            var ctrl = animator.runtimeAnimatorController;
            if (ctrl == null)
            {
                return null;
            }
            var info = animator.GetCurrentAnimatorStateInfo(0);
            foreach (var clip in ctrl.animationClips)
            {
                if (info.IsName(clip.name))
                {
                    return clip.name;
                }
            }
            if (ctrl is AnimatorOverrideController over)
            {
                var pairs = new List<KeyValuePair<AnimationClip, AnimationClip>>(over.overridesCount);
                over.GetOverrides(pairs);
                foreach (var pair in pairs)
                {
                    if (pair.Key != null && info.IsName(pair.Key.name))
                    {
                        return pair.Key.name;
                    }
                }
            }
            return null;
        }
    }
}
