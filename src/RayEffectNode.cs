using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Ray effect node: each release fires a ray (ActorRaySkill) from its releaser, aimed by the row's attack
    /// logic and as long as the node's range; the enemies on it lose the node's damage at the clip's hit event.
    /// </summary>
    public class RayEffectNode : SkillEffectNode, INoActorEffect
    {
        /// <summary>
        /// The ray's effect view (Effect/Ray/ray).
        /// </summary>
        public const string RayEffect = "ray";
        /// <summary>
        /// The ray's sorting order, above the actors.
        /// </summary>
        public const int RayLayer = 5000;

        public void Effect(Actor sender)
        {
            var scene = MapSceneManager.CurMapScene;
            var obj = scene == null ? null : scene.GetActorObj(sender);
            if (BattleEnd || obj == null) return;
            var dir = scene.MapRoomData.GetAttackDir(sender, obj.transform.position, CsvSkillNode.attacklogic);
            // No enemy to aim at: no ray.
            if (dir == Vector3.zero) return;
            ReleaseSkill(sender);
            new ActorRaySkill { Owner = sender, ReleaseNode = this, Dir = dir, Length = Range(sender) }.Fire(RayEffect, obj.transform, RayLayer);
        }
    }
}
