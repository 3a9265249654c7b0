using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// A ray an actor fires along Dir (RayEffectNode): its ActorRayEffect (Effect/Ray/name) reports the hit at the
    /// clip's NotifySkillCal event; then the owner's enemies within Length along Dir (1 wide) lose the node's damage.
    /// </summary>
    public class ActorRaySkill
    {
        public Actor Owner { get; set; }
        public SkillNode ReleaseNode { get; set; }
        public Vector3 Dir { get; set; }
        public float Length { get; set; }
        private ActorRayEffect effect;

        public void Fire(string effectName, Transform from, int layer)
        {
            effect = GroupObjectPool<ActorRayEffect>.I.Get(effectName);
            if (effect == null) return;
            SingletonObj<EventHub>.I.OnRaySkillHitActor += OnHit;
            SingletonObj<EventHub>.I.OnRayEffectRelease += OnRelease;
            effect.Init(this, from, layer);
        }

        private void OnHit(ActorRaySkill skill, Actor owner)
        {
            if (skill != this) return;
            int damage = Mathf.RoundToInt(ReleaseNode.Damage);
            foreach (var a in MapEx.GetActorsInRectangle(SingletonObj<MapRoomsManager>.I.CurMapRoomData, owner.Pos.ToV3(), Dir, 1, Length, owner.IsEnemy))
            {
                a.LoseHP(damage, owner, ReleaseNode);
            }
        }

        private void OnRelease(SkillNode node, ActorRayEffect released)
        {
            if (released != effect) return;
            SingletonObj<EventHub>.I.OnRaySkillHitActor -= OnHit;
            SingletonObj<EventHub>.I.OnRayEffectRelease -= OnRelease;
        }
    }
}
