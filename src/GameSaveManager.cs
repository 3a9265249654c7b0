/*
 * Saves the current run to one file and rebuilds a player from it. RecordPlayer copies the player
 * into a GameSaveData, serializes it with WriteBuffer and caches it. Data reads the file lazily
 * through RingBuffer and caches the result against the path it came from, so a new PERSISTENT_PATH
 * causes a fresh read. RecoverPlayer creates the player actor, copies the plain fields back, then
 * rebuilds brains and inventories through Build and BuildChildren; these register every node in
 * AllSkillNodes before the looted list is matched against them. DeleteSave and RecordPlayer set
 * the cache directly, so Data never rereads a file this class has just written or removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Keeps the run save in ClientCfg.PERSISTENT_PATH/gamesave: written by RecordPlayer (a run level entered
    /// or won, workshop closed, back to the title, the run's end in its summary phase), deleted by the summary's
    /// Return; RecoverPlayer rebuilds the player.
    /// </summary>
    public class GameSaveManager
    {
        /// <summary>
        /// Created on first use, and the game-end subscription happens in the constructor, so
        /// RecordPlayer runs on game end only from that first access on.
        /// </summary>
        private static GameSaveManager instance;
        public static GameSaveManager Instance => instance ??= new GameSaveManager();

        /// <summary>
        /// Recomputed on every access, so Data always compares against the current PERSISTENT_PATH.
        /// </summary>
        private static string FilePath => ClientCfg.PERSISTENT_PATH + "/gamesave";

        private GameSaveData data;
        /// <summary>
        /// The FilePath that data belongs to. It is null until the first read, write or delete,
        /// which makes the first Data access go to disk.
        /// </summary>
        private string loadedFrom;

        private GameSaveManager()
        {
            // Subscribed once for the singleton's lifetime and never removed; the event argument
            // is ignored.
            SingletonObj<EventHub>.I.OnGameEnd += _ => RecordPlayer();
        }

        /// <summary>
        /// The save on disk (read once per folder); null if none, unreadable or of an unknown character.
        /// </summary>
        public GameSaveData Data
        {
            get
            {
                // Reads at most once per distinct path. A null or failed result is cached too, so
                // a missing file is not checked again until the path changes or this class writes
                // or deletes the save.
                if (loadedFrom != FilePath)
                {
                    // Marked as read before the attempt, so a failing read is not retried on every
                    // access.
                    loadedFrom = FilePath;
                    data = null;
                    if (File.Exists(FilePath))
                    {
                        try
                        {
                            // If reading or deserializing throws, control reaches the catch with
                            // data still null.
                            data = new RingBuffer(File.ReadAllBytes(FilePath)).Read<GameSaveData>();
                            // a save for a character the tables no longer have cannot be continued
                            if (CsvManager.Instance.GetCsvCharacter(data.CharacterID) == null) data = null;
                        }
                        catch (Exception e)
                        {
                            // Only logged; the caller gets null, the same as when there is no
                            // save.
                            Debug.Log("Load game save error due to: " + e.Message);
                        }
                    }
                }
                return data;
            }
        }

        public void RecordPlayer()
        {
            var p = Player.GetPlayer();
            // With no player nothing is written and the previous file stays.
            if (p == null) return;
            // Each stream goes on from a fresh draw of itself, the seed saved here, so a continued run draws
            // what the running one draws next.
            p.SRandom = new SRandom(p.SRandom.Next());
            p.BattleSRandom = new SRandom(p.BattleSRandom.Next());
            // Only an endless run that has a stream gets a saved seed; otherwise EndlessSeed is
            // -1, which RecoverPlayer reads as a non-endless run.
            if (p.EndlessMode && p.EndlessLevelSrand != null) p.EndlessLevelSrand = new SRandom(p.EndlessLevelSrand.Next());
            // Node trees are stored through CreateFromHead and the looted list through
            // CreateReserveByNode. FunModeBannedOrgans is copied, so later changes to the player's
            // list do not alter the cached save.
            var d = new GameSaveData
            {
                CharacterID = p.CharacterID,
                Difficulty = p.PlayerGameData.Difficulty,
                BattleDebuffSeed = p.PlayerGameData.BattleDebuffSeed,
                Seed = p.SRandom.Seed,
                BattleSeed = p.BattleSRandom.Seed,
                EndlessSeed = p.EndlessMode && p.EndlessLevelSrand != null ? p.EndlessLevelSrand.Seed : -1,
                FunMode = p.FunMode,
                FunModeBannedOrgans = new List<int>(p.FunModeBannedOrgans),
                DailyChallenge = p.DailyChallenge,
                HP = p.HP,
                Cell = p.Cell,
                StoredCell = p.StoredCell,
                Exp = p.Exp,
                CurLevelID = p.CurLevelID,
                CurLevelCount = p.CurLevelCount,
                CurLevelFinished = p.CurLevelFinished,
                CurFinishedLevelCount = p.CurFinishedLevelCount,
                PassLevelSkillNodeSelectChance = p.PassLevelSkillNodeSelectChance,
                LevelUpSkillNodeSelectChance = p.LevelUpSkillNodeSelectChance,
                SummaryPhase = p.SummaryPhase,
                Cleared = p.Cleared,
                NewComponentTip = p.NewComponentTip,
                KillCount = p.KillCount,
                BossKillCount = p.BossKillCount,
                Brains = p.Brains.Select(b => SkillNodeSaveData.CreateFromHead(b)).ToArray(),
                SkillNodeInventory = p.SkillNodeInventory.Select(n => SkillNodeSaveData.CreateFromHead(n)).ToArray(),
                SkillNodeComponentInventory = p.SkillNodeComponentInventory.Select(n => SkillNodeSaveData.CreateFromHead(n)).ToArray(),
                LevelLooted = p.LevelLooted.Select(SkillNodeSaveData.CreateReserveByNode).ToArray(),
            };
            var c = p.DailyChallengeContent;
            // The daily fields are filled only when content exists; RecoverPlayer rebuilds content
            // from them when the DailyChallenge flag is set.
            if (c != null)
            {
                d.DailyDate = c.Date;
                d.DailySeed = c.Seed;
                d.DailyCharacter = c.CharacterID;
                d.DailySkill = c.DailySkill;
            }
            var buffer = new WriteBuffer();
            buffer.Write(d);
            // Creates the folder if it is missing, so the first save on a fresh install can be
            // written.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllBytes(FilePath, buffer.Data);
            // The in-memory copy becomes the cache, so the next Data read returns it without going
            // back to the file.
            data = d;
            loadedFrom = FilePath;
        }

        public void DeleteSave()
        {
            if (File.Exists(FilePath)) File.Delete(FilePath);
            // Cached as no save for the current path, so Data returns null without checking the
            // disk.
            data = null;
            loadedFrom = FilePath;
        }

        /// <summary>
        /// A new player built from the save (becomes Player.GetPlayer()); null if there is no save.
        /// </summary>
        public Player RecoverPlayer()
        {
            var d = Data;
            // Data has already turned any save whose character is missing from the tables into
            // null, so the lookup below finds a row.
            if (d == null) return null;
            var csv = CsvManager.Instance.GetCsvCharacter(d.CharacterID);
            // The cast throws if the character's actorid does not produce a Player.
            var p = (Player)ActorFactory.I.CreateActor(csv.actorid, int.MaxValue, int.MaxValue);
            p.CharacterID = d.CharacterID;
            p.PlayerGameData.Difficulty = d.Difficulty;
            p.PlayerGameData.BattleDebuffSeed = d.BattleDebuffSeed;
            // Streams resume from the seeds RecordPlayer drew, so they continue the sequence the
            // saved run would have produced next.
            p.SRandom = new SRandom(d.Seed);
            p.BattleSRandom = new SRandom(d.BattleSeed);
            // -1 is the marker RecordPlayer writes for a non-endless run.
            p.EndlessMode = d.EndlessSeed != -1;
            if (p.EndlessMode) p.EndlessLevelSrand = new SRandom(d.EndlessSeed);
            p.FunMode = d.FunMode;
            // A null list in the save becomes an empty one.
            p.FunModeBannedOrgans = new List<int>(d.FunModeBannedOrgans ?? new List<int>());
            p.DailyChallenge = d.DailyChallenge;
            if (d.DailyChallenge)
            {
                p.DailyChallengeContent = new DailyChallengeContent { Date = d.DailyDate, Seed = d.DailySeed, CharacterID = d.DailyCharacter, DailySkill = d.DailySkill };
            }
            p.HP = d.HP;
            p.Cell = d.Cell;
            p.StoredCell = d.StoredCell;
            p.Exp = d.Exp;
            p.CurLevelID = d.CurLevelID;
            // The level row is looked up again from the id; the row itself is not saved.
            p.CurCsvLevel = CsvManager.Instance.GetCsvLevel(d.CurLevelID);
            p.CurLevelCount = d.CurLevelCount;
            p.CurLevelFinished = d.CurLevelFinished;
            p.CurFinishedLevelCount = d.CurFinishedLevelCount;
            p.PassLevelSkillNodeSelectChance = d.PassLevelSkillNodeSelectChance;
            p.LevelUpSkillNodeSelectChance = d.LevelUpSkillNodeSelectChance;
            p.SummaryPhase = d.SummaryPhase;
            p.Cleared = d.Cleared;
            p.NewComponentTip = d.NewComponentTip;
            p.KillCount = d.KillCount;
            p.BossKillCount = d.BossKillCount;
            // A saved brain that does not build as a BrainNode is skipped, although Build has
            // already registered it in AllSkillNodes.
            foreach (var b in d.Brains ?? new SkillNodeSaveData[0])
            {
                if (Build(b, p) is BrainNode brain)
                {
                    p.AddBrain(brain);
                    BuildChildren(brain, b, p);
                }
            }
            // The node inventory gets a new list, while the component inventory below is cleared
            // and refilled in place, so code holding that list object sees the rebuilt entries.
            p.SkillNodeInventory = BuildList(d.SkillNodeInventory, p);
            p.SkillNodeComponentInventory.Clear();
            p.SkillNodeComponentInventory.AddRange(BuildList(d.SkillNodeComponentInventory, p));
            // The looted nodes are the rebuilt ones of the same id and seed (a new one if it is gone).
            foreach (var l in d.LevelLooted ?? new SkillNodeSaveData[0])
            {
                // Matches by id and seed across all rebuilt nodes, children included, and the
                // first match wins. A fallback node from CreateNode is not added to AllSkillNodes.
                p.LevelLooted.Add(p.AllSkillNodes.Find(n => n.ID == l.ID && n.RandomSeed == l.Seed) ?? SkillNodeFactory.I.CreateNode(l.ID, l.Seed, l.LevelCount));
            }
            // Each brain's status (an over-full one is paralysed), as after an edit.
            SingletonObj<SkillNodeManager>.I.AfterEdit(p);
            return p;
        }

        /// <summary>
        /// Builds each saved root with its subtree. Null entries and unknown ids are dropped, so
        /// the result can be shorter than the saved array.
        /// </summary>
        private static List<SkillNode> BuildList(SkillNodeSaveData[] list, Player p)
        {
            var result = new List<SkillNode>();
            foreach (var d in list ?? new SkillNodeSaveData[0])
            {
                var node = Build(d, p);
                if (node == null) continue;
                BuildChildren(node, d, p);
                result.Add(node);
            }
            return result;
        }

        private static SkillNode Build(SkillNodeSaveData d, Player p)
        {
            if (d == null) return null;
            // The same id, seed and level count are passed back to the factory that created the
            // node.
            var node = SkillNodeFactory.I.CreateNode(d.ID, d.Seed, d.LevelCount);
            if (node == null) return null;
            // Every node, children included, gets this player and is registered once in
            // AllSkillNodes, which the looted lookup depends on.
            node.Player = p;
            node.LastWaveDamageSum = d.damage_sum;
            p.AllSkillNodes.AddWithoutDuplicated(node);
            return node;
        }

        private static void BuildChildren(SkillNode node, SkillNodeSaveData d, Player p)
        {
            if (d.Children == null) return;
            // Children beyond MaxChildNodeCount are dropped. Each child keeps its saved slot
            // index, so a null or unbuildable child leaves its slot empty instead of shifting the
            // children after it.
            for (int i = 0; i < d.Children.Length && i < node.MaxChildNodeCount; i++)
            {
                var child = Build(d.Children[i], p);
                if (child == null) continue;
                child.ChildIndex = i;
                node.AttachChildNode(child);
                // Recurses depth first, so nesting depth is limited only by the saved tree.
                BuildChildren(child, d.Children[i], p);
            }
        }
    }
}
