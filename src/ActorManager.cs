using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The live actors of the run: spawning onto the map, death and its rewards, removal.
    /// </summary>
    public class ActorManager : SingletonObj<ActorManager>
    {
        /// <summary>
        /// Experience for one level-up pick.
        /// </summary>
        public const int ExpPerLevel = 10;

        public List<Actor> Actors { get; } = new List<Actor>();

        public void AddActor(Actor actor)
        {
            if (!Actors.Contains(actor)) Actors.Add(actor);
        }

        /// <summary>
        /// A new actor from the table placed on the current map; null without a map or table row.
        /// </summary>
        public Actor Spawn(int actorId, Vector2 pos)
        {
            var scene = MapSceneManager.CurMapScene;
            if (scene == null) return null;
            var actor = ActorFactory.I.CreateActor(actorId, 0, 0);
            if (actor == null) return null;
            actor.Pos = pos;
            scene.AddActor(actor);
            return actor;
        }

        /// <summary>
        /// reason: "Die" (killed), "skill" (taken by a skill, e.g. collected supplies), "ClearScene".
        /// </summary>
        public void RemoveActor(Actor actor, string reason)
        {
            if (actor == null || !Actors.Remove(actor)) return;
            if (reason == "Die") actor.State = ActorState.Dead;
            // Collected supplies give the player what their actor row gives.
            if (reason == "skill" && actor.SuppliesEffectNode != null && Player.GetPlayer() != null) Reward(Player.GetPlayer(), actor.Csv);
            if (MapSceneManager.CurMapScene != null) MapSceneManager.CurMapScene.RemoveActor(actor);
            actor.Map = null;
        }

        /// <summary>
        /// An enemy's death gives the player its cells and experience and may drop a skill node (before
        /// OnActorDied, so its listeners see the reward), then it leaves the map; the player's ends the battle.
        /// </summary>
        public void Die(Actor actor, Actor killer, SkillNode node)
        {
            actor.State = ActorState.Dead;
            var player = Player.GetPlayer();
            if (player != null && actor != player && actor.IsEnemy(player) && actor.Csv != null)
            {
                Reward(player, actor.Csv);
                if (actor.Csv.rank != CsvActor.Rank.Dummy)
                {
                    player.KillCount++;
                }
                if (actor.Csv.rank == CsvActor.Rank.Boss)
                {
                    player.BossKillCount++;
                }
            }
            SingletonObj<EventHub>.I.NotifyActorDied(actor, killer, node);
            if (actor is Player)
            {
                MapSceneManager.Instance.EndBattle(false);
                return;
            }
            RemoveActor(actor, "Die");
        }

        private static void Reward(Player player, CsvActor csv)
        {
            if (csv.cell > 0)
            {
                player.Cell += csv.cell;
                SingletonObj<EventHub>.I.NotifyPlayerCellNumUpdated();
            }
            player.Exp += csv.exp;
            while (player.Exp >= ExpPerLevel)
            {
                player.Exp -= ExpPerLevel;
                player.LevelUpSkillNodeSelectChance++;
            }
            if (csv.drop <= 0 || player.BattleSRandom.NextFloat() >= csv.drop) return;
            var pool = PlayerManager.RewardPool(player);
            if (pool.Count == 0) return;
            var loot = player.AddSkillNode(FC.GetRandomOne(pool, player.BattleSRandom), player.CurLevelCount);
            if (loot == null) return;
            player.LevelLooted.Add(loot);
            SingletonObj<EventHub>.I.NotifyLootNewSkillNode(loot);
        }
    }
}
