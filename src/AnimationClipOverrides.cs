using System.Collections.Generic;
using UnityEngine;

namespace AnimationDradavio
{
    // (original, override) clip pairs filled by AnimatorOverrideController.GetOverrides.
    public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
    {
        public AnimationClipOverrides(int capacity) : base(capacity)
        {
        }

        // The clips that are really overridden.
        public IEnumerable<AnimationClip> GetAllOverrideClips()
        {
            foreach (var pair in this)
            {
                if (pair.Value != null)
                {
                    yield return pair.Value;
                }
            }
        }
    }
}
