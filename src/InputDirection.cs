/*
 * The four directional inputs: up, down, left and right.
 */
namespace Dradavio
{
    public enum InputDirection
    {
        Up,
        Down,
        Left,
        Right,
    }
}
