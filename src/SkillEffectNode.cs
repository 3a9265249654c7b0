using System;

namespace Dradavio
{
    /// <summary>
    /// Base of the nodes that act on actors (beam, buff, melee, ray, summon, supplies).
    /// </summary>
    public class SkillEffectNode : SkillNode
    {
        /// <summary>
        /// A battle starts: the damage of the last battle is dropped and the skill manager runs.
        /// </summary>
        public override void StartEffect()
        {
            base.StartEffect();
            LastWaveDamageSum = 0;
            SingletonObj<SkillManager>.I.Begin();
        }

        public virtual bool CanEffectActor(Actor sender, Actor actor) => sender != null && actor != null && !actor.IsDead();

        /// <summary>
        /// A release of this node; releases are not counted or shown.
        /// </summary>
        protected void ReleaseSkill(Actor sender)
        {
        }

        protected bool CanHitActor(Actor attacker, Actor target)
        {
            return attacker != null && target != null && target.State == ActorState.Alive && attacker.IsEnemy(target);
        }

        protected void ResolvesDamage(Actor releaser, Actor target)
        {
            var scale = 1f + ParameterCal.GetSkillNodeAttenuation(this, Player);
            ResolvesDamage(releaser, target, (int)Math.Round(Damage * Math.Max(0f, scale)));
        }

        protected void ResolvesDamage(Actor releaser, Actor target, int damage)
        {
            if (target == null || target.IsDead() || damage <= 0) return;
            LastWaveDamageSum += damage;
            target.LoseHP(damage, releaser, this);
        }
    }
}
