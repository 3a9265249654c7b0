using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// A beam between two transforms made by a beam node; lasts Duration (0 = until removed) and hits what
    /// crosses it at once and then every HitInterval. SkillManager gives it its scene object (Obj).
    /// </summary>
    public class BeamSkill
    {
        public const float HitInterval = 0.5f;

        public int BeamID { get; set; }
        public SkillNode ReleaseNode { get; private set; }
        public Actor Releaser { get; private set; }
        public Transform Start { get; private set; }
        public Transform End { get; private set; }
        public float Duration { get; private set; }
        public float TimeLeft { get; set; }
        public BeamObj Obj { get; set; }
        private float hitLeft;

        public void SetSkillNode(SkillNode node, Transform start, Transform end, Actor sender, float duration)
        {
            ReleaseNode = node;
            Start = start;
            End = end;
            Releaser = sender;
            Duration = TimeLeft = duration;
            hitLeft = 0;
        }

        public bool CheckIsLinkedPoint(Transform t) => t != null && (t == Start || t == End);

        /// <summary>
        /// False when the beam has run out or lost an end.
        /// </summary>
        public bool OnUpdate(float dt)
        {
            if (Start == null || End == null) return false;
            if (Duration <= 0) return true;
            TimeLeft -= dt;
            return TimeLeft > 0;
        }

        /// <summary>
        /// True when a hit is due this frame.
        /// </summary>
        public bool HitDue(float dt)
        {
            hitLeft -= dt;
            if (hitLeft > 0) return false;
            hitLeft = HitInterval;
            return true;
        }
    }
}
