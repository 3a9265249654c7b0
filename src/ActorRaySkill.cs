namespace Dradavio
{
    // A ray fired by an actor; its ActorRayEffect reports the hit.
    public class ActorRaySkill
    {
        public Actor Owner { get; set; }
        public SkillNode ReleaseNode { get; set; }
    }
}
