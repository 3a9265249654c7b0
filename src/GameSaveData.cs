using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// The run save ("continue"): the player's run state and node trees. GameSaveManager reads and writes it.
    /// </summary>
    public class GameSaveData : SerializableData
    {
        public int CharacterID;
        public Difficulty Difficulty;
        public int BattleDebuffSeed;
        public int Seed;
        public int BattleSeed;
        public int EndlessSeed = -1; // -1: not endless
        public bool FunMode;
        public List<int> FunModeBannedOrgans = new List<int>();
        public bool DailyChallenge;
        public string DailyDate = "";
        public int DailySeed;
        public int DailyCharacter;
        public int DailySkill;
        public int HP;
        public int Cell;
        public int StoredCell;
        /// <summary>
        /// The player's experience toward the next level-up pick.
        /// </summary>
        public int Exp;
        public int CurLevelID;
        public int CurLevelCount;
        public bool CurLevelFinished;
        public int CurFinishedLevelCount;
        public int PassLevelSkillNodeSelectChance;
        public int LevelUpSkillNodeSelectChance;
        public bool SummaryPhase;
        public bool Cleared;
        public bool NewComponentTip;
        public int KillCount;
        public int BossKillCount;
        public SkillNodeSaveData[] Brains = new SkillNodeSaveData[0];
        public SkillNodeSaveData[] SkillNodeInventory = new SkillNodeSaveData[0];
        public SkillNodeSaveData[] SkillNodeComponentInventory = new SkillNodeSaveData[0];
        /// <summary>
        /// The nodes looted in the current level (id, seed and level only).
        /// </summary>
        public SkillNodeSaveData[] LevelLooted = new SkillNodeSaveData[0];

        /// <summary>
        /// The title's labels and its click agree: whatever GetData gives can be continued.
        /// </summary>
        public static bool ContinueValid() => GetData() != null;

        /// <summary>
        /// Null when there is no run save (or none that can be continued).
        /// </summary>
        public static GameSaveData GetData() => GameSaveManager.Instance.Data;

        protected override void Sync()
        {
            BeginSync();
            SyncInt(ref CharacterID);
            SyncEnum(ref Difficulty);
            SyncInt(ref BattleDebuffSeed);
            SyncInt(ref Seed);
            SyncInt(ref BattleSeed);
            SyncInt(ref EndlessSeed);
            SyncBool(ref FunMode);
            SyncListInt(ref FunModeBannedOrgans);
            SyncBool(ref DailyChallenge);
            if (IsWrite) W.Write(DailyDate ?? "");
            else DailyDate = R.ReadString();
            SyncInt(ref DailySeed);
            SyncInt(ref DailyCharacter);
            SyncInt(ref DailySkill);
            SyncInt(ref HP);
            SyncInt(ref Cell);
            SyncInt(ref StoredCell);
            SyncInt(ref Exp);
            SyncInt(ref CurLevelID);
            SyncInt(ref CurLevelCount);
            SyncBool(ref CurLevelFinished);
            SyncInt(ref CurFinishedLevelCount);
            SyncInt(ref PassLevelSkillNodeSelectChance);
            SyncInt(ref LevelUpSkillNodeSelectChance);
            SyncBool(ref SummaryPhase);
            SyncBool(ref Cleared);
            SyncBool(ref NewComponentTip);
            SyncInt(ref KillCount);
            SyncInt(ref BossKillCount);
            SyncArrayObj(ref Brains);
            SyncArrayObj(ref SkillNodeInventory);
            SyncArrayObj(ref SkillNodeComponentInventory);
            SyncArrayObj(ref LevelLooted);
            EndSync();
        }
    }
}
