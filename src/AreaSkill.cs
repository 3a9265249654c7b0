using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// An area (or, with FollowTrans, an aura) made by a buff node: hits the actors inside every
    /// Interval for DurationTime. Its AreaEffect shows it.
    /// </summary>
    public class AreaSkill
    {
        public SkillNode ReleaseNode { get; set; }
        public Actor Releaser { get; set; }
        public int BuffId { get; set; }
        public Vector3 Pos { get; set; }
        public Transform FollowTrans { get; set; }
        public float Interval { get; set; } = 0.25f;
        public float DurationTime { get; set; }
        public AreaShape AreaShape { get; set; } = AreaShape.Circle;
        public Vector3 Dir { get; set; } = Vector3.right;
        /// <summary>
        /// Set when the area has started to end (no more hits).
        /// </summary>
        public bool PreUnEffect { get; set; }
        public float BaseRange { get; private set; }
        public float GetRange { get; private set; }

        public void SetRange(float range)
        {
            BaseRange = GetRange = range;
        }

        /// <summary>
        /// Back to the range the area was made with (after a growing effect changed it).
        /// </summary>
        public void ResetRange()
        {
            GetRange = BaseRange;
        }
    }
}
