using UnityEngine;

namespace Dradavio
{
    // A beam between two transforms made by a beam node; lasts Duration (0 = until removed).
    public class BeamSkill
    {
        public int BeamID { get; set; }
        public SkillNode ReleaseNode { get; private set; }
        public Actor Releaser { get; private set; }
        public Transform Start { get; private set; }
        public Transform End { get; private set; }
        public float Duration { get; private set; }
        public float TimeLeft { get; set; }

        public void SetSkillNode(SkillNode node, Transform start, Transform end, Actor sender, float duration)
        {
            ReleaseNode = node;
            Start = start;
            End = end;
            Releaser = sender;
            Duration = TimeLeft = duration;
        }

        public bool CheckIsLinkedPoint(Transform t) => t != null && (t == Start || t == End);

        // False when the beam has run out or lost an end.
        public bool OnUpdate(float dt)
        {
            if (Start == null || End == null) return false;
            if (Duration <= 0) return true;
            TimeLeft -= dt;
            return TimeLeft > 0;
        }
    }
}
