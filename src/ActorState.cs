/*
 * Two actor states, Alive (0) and Dead (1); Alive is the default value.
 */
namespace Dradavio
{
    public enum ActorState
    {
        Alive,
        Dead
    }
}
