/*
 * Two area shapes, Circle (0) and Rectangle (1), implicitly numbered.
 */
namespace Dradavio
{
    public enum AreaShape
    {
        Circle,
        Rectangle
    }
}
