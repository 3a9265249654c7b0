using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    // Run-level player services.
    public class PlayerManager : SingletonObj<PlayerManager>
    {
        // Pays out the skill-node picks still owed (level passes and level-ups), one node each, then opens the lobby.
        public void ProvideSkillNodeRewardRemainds()
        {
            var player = Player.GetPlayer();
            if (player == null) return;
            int count = player.PassLevelSkillNodeSelectChance + player.LevelUpSkillNodeSelectChance;
            var pool = RewardPool(player);
            for (int i = 0; i < count && pool.Count > 0; i++)
            {
                var node = player.AddSkillNode(FC.GetRandomOne(pool, player.SRandom));
                if (node != null) player.LevelLooted.Add(node);
            }
            player.PassLevelSkillNodeSelectChance = 0;
            player.LevelUpSkillNodeSelectChance = 0;
            UIManager.Instance.ShowUIContent<UILobby>(nameof(UILobby), UILayerType.General).ShowUI();
        }

        // Ids of the nodes a reward may give: no brains, organ unlocked, not banned in fun mode.
        internal static List<int> RewardPool(Player player)
        {
            var pool = new List<int>();
            var data = GameData.GetData();
            foreach (var kv in CsvManager.Instance.GetCsvSkillNodes())
            {
                var csv = kv.Value;
                if ((EnumNodeType)csv.node_type == EnumNodeType.Brain) continue;
                if (CsvManager.Instance.GetCsvWeightSkillOrgan(csv.basic_id) != null && !data.IsOrganUnlocked(csv.basic_id)) continue;
                if (player.FunMode && player.FunModeBannedOrgans.Contains(csv.basic_id)) continue;
                pool.Add(csv.id);
            }
            return pool;
        }
    }
}
