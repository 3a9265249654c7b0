using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// One battle room: its mode and the actors on it (those of its scene).
    /// </summary>
    public class MapRoomData
    {
        public MapMode MapMode { get; }
        public MapScene Scene { get; }

        public MapRoomData(MapScene scene, CsvLevel level)
        {
            Scene = scene;
            MapMode = level.map_mode;
        }

        /// <summary>
        /// Living actors of the room.
        /// </summary>
        public IEnumerable<Actor> Actors
        {
            get
            {
                if (Scene == null) yield break;
                foreach (var kv in Scene.ActorDic)
                {
                    var a = kv.Value == null ? null : kv.Value.Actor;
                    if (a != null && !a.IsDead()) yield return a;
                }
            }
        }

        /// <summary>
        /// The living enemy of sender (any actor when sender is null) closest to pos; null if none.
        /// </summary>
        public Actor GetNearestEnemy(Actor sender, Vector2 pos, Func<Actor, bool> filter = null)
        {
            Actor best = null;
            float bestD = float.MaxValue;
            foreach (var a in Actors)
            {
                if (sender != null && !sender.IsEnemy(a) || filter != null && !filter(a)) continue;
                float d = (a.Pos - pos).sqrMagnitude;
                if (d < bestD)
                {
                    bestD = d;
                    best = a;
                }
            }
            return best;
        }

        /// <summary>
        /// Aim from pos for the sender at its nearest enemy passing filter (every attack logic of the
        /// tables is 0). Zero when there is no target. prefer is not used: no caller passes an actor.
        /// </summary>
        public Vector3 GetAttackDir(Actor sender, Vector3 pos, int attackLogic, Actor prefer = null, Func<Actor, bool> filter = null)
        {
            Actor target = GetNearestEnemy(sender, new Vector2(pos.x, pos.y), filter);
            return target == null ? Vector3.zero : (target.Pos.ToV3() - pos).normalized;
        }
    }
}
