/*
 * Three replacement outcomes; None, the zero value, means no replacement.
 */
namespace Dradavio
{
    public enum ReplaceableCheck
    {
        None,
        ReplacedToInventory,
        TotallyReplaced
    }
}
