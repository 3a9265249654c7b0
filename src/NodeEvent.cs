/*
 * Three node events: a hit, an actor's death, a buff ending.
 */
namespace Dradavio
{
    public enum NodeEvent
    {
        Hit,
        ActorDead,
        BuffEnd
    }
}
