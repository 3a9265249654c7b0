/*
 * Four node selection states; Default, listed first, is the zero value.
 */
namespace Dradavio
{
    public enum NodeSelState
    {
        Default,
        Selected,
        PositionSelected,
        ReplaceSelected,
    }
}
