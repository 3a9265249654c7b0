using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Rectangular hit bound of an actor object.
    /// </summary>
    public class RectangleBound
    {
        public float Width;
        public float Height;

        public RectangleBound(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Diagonal => Mathf.Sqrt(Width * Width + Height * Height);
    }
}
