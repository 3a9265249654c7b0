/*
 * Two values, Unit (0) and Component (1), with implicit numbering.
 */
namespace Dradavio
{
    public enum DisconnectType
    {
        Unit,
        Component,
    }
}
