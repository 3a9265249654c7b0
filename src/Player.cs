using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// The player's actor and run state: brains (node trees), node inventories, cells, level progress.
    /// </summary>
    public class Player : Actor
    {
        private static Player current;

        /// <summary>
        /// The newest player is the current one.
        /// </summary>
        public static Player GetPlayer() => current;

        public Player()
        {
            current = this;
            Team = Team.Player;
        }

        public int CharacterID { get; set; }
        public PlayerGameData PlayerGameData { get; } = new PlayerGameData();
        public List<BrainNode> Brains { get; } = new List<BrainNode>();
        public List<SkillNode> AllSkillNodes { get; } = new List<SkillNode>();
        public List<SkillNode> SkillNodeInventory { get; set; } = new List<SkillNode>();
        public List<SkillNode> SkillNodeComponentInventory { get; } = new List<SkillNode>();
        public List<SkillNode> LevelLooted { get; } = new List<SkillNode>();
        public bool NewComponentTip { get; set; }
        public int Cell { get; set; }
        public int StoredCell { get; set; }
        public int Exp { get; set; } // toward the next level-up pick (ActorManager.ExpPerLevel)

        public bool FunMode { get; set; }
        public List<int> FunModeBannedOrgans { get; set; } = new List<int>();
        public bool EndlessMode { get; set; }
        public bool DailyChallenge { get; set; }
        public DailyChallengeContent DailyChallengeContent { get; set; }
        public bool Cleared { get; set; }
        public bool SummaryPhase { get; set; }
        /// <summary>
        /// Enemies killed in this run (training dummies left out); read by the achievements at the run's end.
        /// </summary>
        public int KillCount { get; set; }
        /// <summary>
        /// Bosses killed in this run.
        /// </summary>
        public int BossKillCount { get; set; }

        public SRandom SRandom { get; set; } = new SRandom();
        public SRandom BattleSRandom { get; set; } = new SRandom();
        public SRandom EndlessLevelSrand { get; set; }

        public CsvLevel CurCsvLevel { get; set; }
        public int CurLevelID { get; set; }
        public int CurLevelCount { get; set; }
        public bool CurLevelFinished { get; set; }
        public int CurFinishedLevelCount { get; set; }
        public int PassLevelSkillNodeSelectChance { get; set; }
        public int LevelUpSkillNodeSelectChance { get; set; }

        public void AddBrain(BrainNode brain)
        {
            brain.Player = this;
            Brains.Add(brain);
            AllSkillNodes.AddWithoutDuplicated(brain);
        }

        /// <summary>
        /// A new node owned by the player, put into the node inventory.
        /// </summary>
        public SkillNode AddSkillNode(int id, int levelCount = 0)
        {
            var node = SkillNodeFactory.I.CreateNode(id, SRandom.Next(), levelCount);
            if (node == null) return null;
            node.Player = this;
            AllSkillNodes.Add(node);
            SkillNodeInventory.Add(node);
            return node;
        }

        /// <summary>
        /// Talents are character upgrades bought outside a run; there are none to apply yet.
        /// </summary>
        public void SetTalent()
        {
        }

        /// <summary>
        /// A daily challenge starts with the day's skill node in the inventory.
        /// </summary>
        public void SetDailySkill()
        {
            if (!DailyChallenge || DailyChallengeContent == null || DailyChallengeContent.DailySkill <= 0) return;
            AddSkillNode(DailyChallengeContent.DailySkill);
        }

        /// <summary>
        /// The character's brain plus its starting nodes, each connected to the brain where it fits.
        /// </summary>
        public void SetInitSkillNodes()
        {
            if (Brains.Count == 0 && Csv != null && Csv.brain_id > 0)
            {
                if (SkillNodeFactory.I.CreateNode(Csv.brain_id, SRandom.Next(), 0) is BrainNode brain) AddBrain(brain);
            }
            if (Csv == null) return;
            foreach (var id in Csv.init_nodes)
            {
                var node = AddSkillNode(id);
                if (node == null || Brains.Count == 0) continue;
                ConnectFirstFree(node);
            }
        }

        /// <summary>
        /// Puts an inventory node into the first slot of any brain tree that accepts it.
        /// </summary>
        private void ConnectFirstFree(SkillNode node)
        {
            foreach (var brain in Brains)
            {
                SkillNode found = null;
                int slot = -1;
                brain.ForeachNodeFromParent(n =>
                {
                    if (found != null) return;
                    for (int i = 0; i < n.MaxChildNodeCount; i++)
                    {
                        if (SkillNodeEx.CanConnect(n, node, i) == ConnectCheck.Success)
                        {
                            found = n;
                            slot = i;
                            return;
                        }
                    }
                }, true);
                if (found != null)
                {
                    SingletonObj<SkillNodeManager>.I.ConnectFromInventory(this, found, node, slot);
                    return;
                }
            }
        }
    }
}
