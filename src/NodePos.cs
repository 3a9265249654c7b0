/*
 * A mutable value type pairing integer X and Y coordinates.
 */
using UnityEngine;

namespace Dradavio
{
    public struct NodePos
    {
        public int X;
        public int Y;

        public NodePos(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }
    }

}
