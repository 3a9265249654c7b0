/*
 * Declares two modes, Normal (0) and Effect (1), with implicit numbering.
 */
namespace Dradavio
{
    public enum ActorEffectUnitMode
    {
        Normal,
        Effect
    }
}
