using UnityEngine;

namespace Dradavio
{
    // The scene object of an actor; follows the actor's position.
    public class ActorObj : MonoBehaviour
    {
        public Actor Actor { get; private set; }
        // Area over which buff effects are scattered, relative to the object.
        public Rect RectEffect { get; set; } = new Rect(-0.5f, 0f, 1f, 1.5f);
        // Null for a point-sized actor.
        public RectangleBound RectangleBound { get; set; }
        public float MoveSpeed => Actor == null ? 0 : Actor.MoveSpeed;

        public void Init(Actor actor)
        {
            Actor = actor;
            transform.position = actor.Pos.ToV3();
        }

        void Update()
        {
            if (Actor != null) transform.position = Actor.Pos.ToV3();
        }
    }
}
