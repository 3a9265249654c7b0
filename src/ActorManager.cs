using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    // The live actors of the run.
    public class ActorManager : SingletonObj<ActorManager>
    {
        public List<Actor> Actors { get; } = new List<Actor>();

        public void AddActor(Actor actor)
        {
            if (!Actors.Contains(actor)) Actors.Add(actor);
        }

        // reason: "Die" (killed), "skill" (taken by a skill, e.g. collected supplies), ...
        public void RemoveActor(Actor actor, string reason)
        {
            if (actor == null || !Actors.Remove(actor)) return;
            actor.Map = null;
            if (reason == "Die") actor.State = ActorState.Dead;
            Debug.Log($"remove actor {actor.ID} ({reason})");
        }
    }
}
