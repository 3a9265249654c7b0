using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// Run-level player services.
    /// </summary>
    public class PlayerManager : SingletonObj<PlayerManager>
    {
        /// <summary>
        /// The most brains a run holds: the workshop's brain pages.
        /// </summary>
        public const int MaxBrainCount = 3;

        /// <summary>
        /// Pays out the skill-node picks still owed (level passes and level-ups), one node each, then opens the lobby.
        /// A brain row drawn gives the run another brain while it has fewer than MaxBrainCount.
        /// </summary>
        public void ProvideSkillNodeRewardRemainds()
        {
            var player = Player.GetPlayer();
            if (player == null) return;
            int count = player.PassLevelSkillNodeSelectChance + player.LevelUpSkillNodeSelectChance;
            var pool = RewardPool(player, player.Brains.Count < MaxBrainCount);
            for (int i = 0; i < count && pool.Count > 0; i++)
            {
                int id = FC.GetRandomOne(pool, player.SRandom);
                if ((EnumNodeType)CsvManager.Instance.GetCsvSkillNode(id).node_type == EnumNodeType.Brain)
                {
                    if (SkillNodeFactory.I.CreateNode(id, player.SRandom.Next(), 0) is BrainNode brain) player.AddBrain(brain);
                    pool = RewardPool(player, player.Brains.Count < MaxBrainCount);
                    continue;
                }
                var node = player.AddSkillNode(id);
                if (node != null) player.LevelLooted.Add(node);
            }
            player.PassLevelSkillNodeSelectChance = 0;
            player.LevelUpSkillNodeSelectChance = 0;
            UIManager.Instance.ShowUIContent<UILobby>(nameof(UILobby), UILayerType.General).ShowUI();
        }

        /// <summary>
        /// Ids of the nodes a reward may give: brains only if asked, organ unlocked, not banned in fun mode.
        /// </summary>
        internal static List<int> RewardPool(Player player, bool brains = false)
        {
            var pool = new List<int>();
            var data = GameData.GetData();
            foreach (var kv in CsvManager.Instance.GetCsvSkillNodes())
            {
                var csv = kv.Value;
                if (!brains && (EnumNodeType)csv.node_type == EnumNodeType.Brain) continue;
                if (CsvManager.Instance.GetCsvWeightSkillOrgan(csv.basic_id) != null && !data.IsOrganUnlocked(csv.basic_id)) continue;
                if (player.FunMode && player.FunModeBannedOrgans.Contains(csv.basic_id)) continue;
                pool.Add(csv.id);
            }
            return pool;
        }
    }
}
