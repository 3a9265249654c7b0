using System.Collections.Generic;
using UnityEngine;

namespace AnimationDradavio
{
    /// <summary>
    /// (original, override) clip pairs filled by AnimatorOverrideController.GetOverrides.
    /// </summary>
    public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
    {
        public AnimationClipOverrides(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// The clips that are really overridden.
        /// </summary>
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
