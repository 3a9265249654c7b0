/*
 * Adds ToV3, which turns a Vector2 into a Vector3 with z set to 0.
 */
using UnityEngine;

namespace Dradavio
{
    public static class VectorExt
    {
        public static Vector3 ToV3(this Vector2 v) => new Vector3(v.x, v.y, 0);
    }
}
