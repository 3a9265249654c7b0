namespace Dradavio
{
    // A buff on an actor, released by a skill node; stacks up to MaxLayer and runs for Duration.
    public class ActorBuff
    {
        public CsvActorBuff CsvActorBuff { get; set; }
        // True while the buff is on its owner.
        public bool Attach { get; set; }
        public SkillNode ReleaseNode { get; set; }
        public Actor Releaser { get; set; }
        public Actor Owner { get; set; }
        public float Duration { get; set; }
        public float TimeLeft { get; set; }
        public int Layer { get; set; }
        public int MaxLayer { get; set; }

        // Adds layers (capped) and restarts the time.
        public void Stack(int layer)
        {
            Layer = System.Math.Min(MaxLayer, Layer + layer);
            TimeLeft = Duration;
        }

        // False when the buff has run out.
        public virtual bool OnUpdate(float dt)
        {
            if (Duration <= 0) return true;
            TimeLeft -= dt;
            return TimeLeft > 0;
        }
    }
}
