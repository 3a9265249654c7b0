using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    // One battle room: its mode, bounds and the actors on it (those of its scene).
    public class MapRoomData
    {
        public MapMode MapMode { get; }
        public CsvLevel CsvLevel { get; }
        public MapScene Scene { get; }
        public Rect Bounds { get; } = new Rect(-12, -7, 24, 14);

        public MapRoomData(MapScene scene, CsvLevel level)
        {
            Scene = scene;
            CsvLevel = level;
            MapMode = level.map_mode;
        }

        // Living actors of the room.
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

        // Aim from pos for the sender: attackLogic 0 = nearest enemy, 1 = a random enemy, else a random
        // direction. prefer (if given and passing filter) is aimed at first. Zero when there is no target.
        public Vector3 GetAttackDir(Actor sender, Vector3 pos, int attackLogic, Actor prefer = null, Func<Actor, bool> filter = null)
        {
            if (attackLogic > 1) return MapEx.GetRandomDir(Vector3.zero, new Swift.SRandom());
            var targets = new List<Actor>();
            foreach (var a in Actors)
            {
                if (sender != null && !sender.IsEnemy(a)) continue;
                if (filter != null && !filter(a)) continue;
                targets.Add(a);
            }
            Actor target = prefer != null && targets.Contains(prefer) ? prefer : null;
            if (target == null && targets.Count > 0)
            {
                if (attackLogic == 1) target = targets[UnityEngine.Random.Range(0, targets.Count)];
                else
                {
                    float best = float.MaxValue;
                    foreach (var a in targets)
                    {
                        float d = (a.Pos.ToV3() - pos).sqrMagnitude;
                        if (d < best) { best = d; target = a; }
                    }
                }
            }
            return target == null ? Vector3.zero : (target.Pos.ToV3() - pos).normalized;
        }
    }
}
