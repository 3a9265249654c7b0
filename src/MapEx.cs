using System;
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    public static class MapEx
    {
        /// <summary>
        /// center plus a random unit direction in the map plane.
        /// </summary>
        public static Vector3 GetRandomDir(Vector3 center, SRandom srand)
        {
            float a = srand.NextFloat() * Mathf.PI * 2;
            return center + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0);
        }

        /// <summary>
        /// Actors of the room inside the rectangle that starts at pos and runs length along dir, width wide.
        /// </summary>
        public static List<Actor> GetActorsInRectangle(MapRoomData room, Vector3 pos, Vector3 dir, float width, float length, Func<Actor, bool> filter)
        {
            var result = new List<Actor>();
            if (room == null) return result;
            var along = new Vector2(dir.x, dir.y).normalized;
            var across = new Vector2(-along.y, along.x);
            foreach (var a in room.Actors)
            {
                var d = a.Pos - new Vector2(pos.x, pos.y);
                float u = Vector2.Dot(d, along), v = Vector2.Dot(d, across);
                if (u < 0 || u > length || Mathf.Abs(v) > width / 2) continue;
                if (filter != null && !filter(a)) continue;
                result.Add(a);
            }
            return result;
        }
    }
}
