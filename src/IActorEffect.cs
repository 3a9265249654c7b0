/*
 * Contract for an effect a sender applies to a list of actors.
 */
using System.Collections.Generic;

namespace Dradavio
{
    public interface IActorEffect
    {
        void Effect(Actor sender, IList<Actor> targtes);
    }
}
