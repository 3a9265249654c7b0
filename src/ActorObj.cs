using AnimationDradavio;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The scene object of an actor under the map. On the game's update loop (stopped while time is frozen)
    /// an enemy walks to the nearest foe and hits it on contact, once per HitInterval.
    /// </summary>
    public class ActorObj : MonoBehaviour, IUpdate
    {
        public const float HitInterval = 1f;

        public Actor Actor { get; private set; }
        /// <summary>
        /// Area over which buff effects are scattered, relative to the object.
        /// </summary>
        public Rect RectEffect { get; set; } = new Rect(-0.5f, 0f, 1f, 1.5f);
        /// <summary>
        /// Null for a point-sized actor.
        /// </summary>
        public RectangleBound RectangleBound { get; set; }
        public float MoveSpeed => Actor == null ? 0 : Actor.MoveSpeed;

        private float hitCd;
        private Animator animator;
        private string aniName;
        private ActorMagnetEffect MagnetEffect => GetComponent<ActorMagnetEffect>();
        private OrganObj SummonOrgan => GetComponent<OrganObj>();

        public void Init(Actor actor)
        {
            Actor = actor;
            float size = actor.Csv == null ? 0 : actor.Csv.size;
            if (size > 0)
            {
                RectangleBound = new RectangleBound(size * 2, size * 2);
                RectEffect = new Rect(-size, 0, size * 2, size * 3);
            }
            transform.position = actor.Pos.ToV3();
            animator = GetComponentInChildren<Animator>();
            this.RegUpdate();
        }

        public void OnUpdate(float deltaTime)
        {
            var a = Actor;
            if (a == null || a.IsDead() || a is Player || a.Csv == null || a.Csv.damage <= 0) return;
            var room = MapSceneManager.CurMapScene == null ? null : MapSceneManager.CurMapScene.MapRoomData;
            var target = room == null ? null : room.GetNearestEnemy(a, a.Pos);
            if (target == null) return;
            hitCd -= deltaTime;
            var d = target.Pos - a.Pos;
            float reach = a.Csv.size + (target.Csv == null ? 0 : target.Csv.size);
            if (d.magnitude > reach)
            {
                a.Pos += d.normalized * Mathf.Min(MoveSpeed * deltaTime, d.magnitude - reach);
                transform.position = a.Pos.ToV3();
            }
            else if (hitCd <= 0)
            {
                hitCd = HitInterval;
                target.LoseHP(a.Csv.damage, a, null);
                if (target is Player) SoundManager.Instance.PlaySE("hurt");
            }
        }

        /// <summary>
        /// What `screen` shows beside the object.
        /// </summary>
        protected override string DumpState() => Actor == null ? null : $"hp {Actor.HP}/{Actor.MaxHP}" + (Actor.Shell > 0 ? $" shell {Actor.Shell}" : "") + (Actor.IsDead() ? " dead" : "")
            + (MagnetEffect != null || SummonOrgan != null ? " at " + Actor.Pos : "");

        void LateUpdate()
        {
            if (Actor == null) return;
            // A flying supply (its magnet effect) or a summon (its organ) moves the object; the actor goes with it.
            if (MagnetEffect != null || SummonOrgan != null) Actor.Pos = transform.position;
            else transform.position = Actor.Pos.ToV3();
            var cur = animator == null ? null : animator.GetCurAniName();
            if (cur != aniName) SyncOrgans(cur);
        }

        /// <summary>
        /// The organs shown on this object (OrganObj under its "Organs" child) play the animator's state name (or
        /// the state it plays now, for a null name).
        /// </summary>
        private void SyncOrgans(string state)
        {
            aniName = state;
            foreach (var o in GetComponentsInChildren<OrganObj>())
            {
                if (!o.IsSummonOrgan) o.SyncAni(state, false, Vector3.up, transform.position);
            }
        }

        void OnDestroy()
        {
            if (GameDriver.I != null) this.RegUpdate(false);
            if (MagnetEffect != null) MagnetEffect.OnRelease();
        }
    }
}
