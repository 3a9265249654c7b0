using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Supplies effect node: each release makes a supply actor (the row's actor_id) the node's range away from
    /// its releaser; the supply flies to the player (ActorMagnetEffect) and, collected, gives the player what its
    /// actor row gives (ActorManager.RemoveActor with reason "skill").
    /// </summary>
    public class SuppliesEffectNode : SkillEffectNode, INoActorEffect
    {
        public void Effect(Actor sender)
        {
            var scene = MapSceneManager.CurMapScene;
            var player = Player.GetPlayer();
            var collector = scene == null ? null : scene.GetActorObj(player);
            if (BattleEnd || sender == null || collector == null) return;
            ReleaseSkill(sender);
            var at = MapEx.GetRandomDir(Vector3.zero, player.BattleSRandom) * Range(sender);
            var supply = SingletonObj<ActorManager>.I.Spawn(CsvSkillNode.actor_id, sender.Pos + (Vector2)at);
            if (supply == null) return;
            supply.Team = sender.Team;
            supply.SuppliesEffectNode = this;
            supply.MapFuncs.Add(new SuppliesReward());
            var obj = scene.GetActorObj(supply);
            var magnet = obj.gameObject.AddComponent<ActorMagnetEffect>();
            magnet.SetMagnet(obj, collector);
            magnet.StartMove();
        }
    }
}
