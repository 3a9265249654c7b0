using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    // A ray an actor fires along Dir: its ActorRayEffect (Effect/Ray/<name>) reports the hit at the clip's
    // NotifySkillCal event; then the owner's enemies within Length along Dir (1 wide) lose the node's damage.
    public class ActorRaySkill
    {
        public Actor Owner { get; set; }
        public SkillNode ReleaseNode { get; set; }
        public Vector3 Dir { get; set; } = Vector3.right;
        public float Length { get; set; } = 5;
        public List<Actor> Hits { get; } = new List<Actor>();
        public ActorRayEffect Effect { get; private set; }

        public ActorRayEffect Fire(string effectName, Transform from, int layer)
        {
            Effect = GroupObjectPool<ActorRayEffect>.I.Get(effectName);
            if (Effect == null) return null;
            SingletonObj<EventHub>.I.OnRaySkillHitActor += OnHit;
            SingletonObj<EventHub>.I.OnRayEffectRelease += OnRelease;
            Effect.Init(this, from, layer);
            return Effect;
        }

        private void OnHit(ActorRaySkill skill, Actor owner)
        {
            if (skill != this) return;
            int damage = ReleaseNode == null ? 0 : Mathf.RoundToInt(ReleaseNode.Damage);
            foreach (var a in MapEx.GetActorsInRectangle(SingletonObj<MapRoomsManager>.I.CurMapRoomData, owner.Pos.ToV3(), Dir, 1, Length, owner.IsEnemy))
            {
                Hits.Add(a);
                a.LoseHP(damage, owner, ReleaseNode);
            }
        }

        private void OnRelease(SkillNode node, ActorRayEffect effect)
        {
            if (effect != Effect) return;
            SingletonObj<EventHub>.I.OnRaySkillHitActor -= OnHit;
            SingletonObj<EventHub>.I.OnRayEffectRelease -= OnRelease;
        }
    }
}
