using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// A buff on an actor, released by a skill node; stacks up to MaxLayer, runs for Duration (0 = until
    /// removed) and ticks every CsvActorBuff.interval. BuffManager adds and removes it.
    /// </summary>
    public class ActorBuff
    {
        public CsvActorBuff CsvActorBuff { get; set; }
        /// <summary>
        /// True while the buff is on its owner.
        /// </summary>
        public bool Attach { get; set; }
        public SkillNode ReleaseNode { get; set; }
        public Actor Releaser { get; set; }
        public Actor Owner { get; set; }
        public float Duration { get; set; }
        public float TimeLeft { get; set; }
        public int Layer { get; set; }
        public int MaxLayer { get; set; }
        /// <summary>
        /// The controller of the effect units shown on the owner (null when the owner has no scene object).
        /// </summary>
        public ActorEffectCtrl EffectCtrl { get; set; }
        internal int shownUnits;
        private float tick;

        /// <summary>
        /// The buff class of a table row.
        /// </summary>
        public static ActorBuff Create(CsvActorBuff csv) =>
            csv.buff_type == EnumBuffType.Gain ? new GainBuff() : csv.slow ? new MoveSpeedDown() : new AbnormalBuff();

        /// <summary>
        /// Adds layers (capped) and restarts the time.
        /// </summary>
        public void Stack(int layer)
        {
            Layer = Mathf.Min(MaxLayer, Layer + layer);
            TimeLeft = Duration;
        }

        public virtual void OnAttach()
        {
        }

        public virtual void OnDetach()
        {
        }

        protected virtual void Tick()
        {
        }

        /// <summary>
        /// False when the buff has run out.
        /// </summary>
        public bool OnUpdate(float dt)
        {
            if (CsvActorBuff.interval > 0 && (tick += dt) >= CsvActorBuff.interval)
            {
                tick -= CsvActorBuff.interval;
                Tick();
            }
            if (Duration <= 0) return true;
            TimeLeft -= dt;
            return TimeLeft > 0;
        }
    }
}
