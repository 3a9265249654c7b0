/*
 * Three states: Default (0), Compatible (1), NotCompatible (2); Default is zero.
 */
namespace Dradavio
{
    public enum DraggingReplaceState
    {
        Default,
        Compatible,
        NotCompatible,
    }
}
