/*
 * Contract for an effect that takes only its sender and no target actors.
 */
namespace Dradavio
{
    public interface INoActorEffect
    {
        void Effect(Actor sender);
    }
}
