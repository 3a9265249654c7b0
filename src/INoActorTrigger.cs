/*
 * Contract for a trigger that takes only its sender and no targets.
 */
namespace Dradavio
{
    public interface INoActorTrigger
    {
        void Trigger(Actor sender);
    }
}
