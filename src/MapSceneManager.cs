using System;
using System.Collections;
using System.Collections.Generic;
using Swift;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Enters and leaves battle maps. A battle starts the player's brains and the HUD; it ends by time, by the
    /// player's death or by leaving the training map: time freezes, the scene waits for the effects still
    /// playing (AddEffectWaitTime), clears them, leaves the map, and goes on to the lobby or the game end.
    /// </summary>
    public class MapSceneManager
    {
        /// <summary>
        /// The clearing scene's own wait (seconds) before the effects are cleared.
        /// </summary>
        public const float ClearTime = 1f;

        private static MapSceneManager instance;
        public static MapSceneManager Instance => instance ??= new MapSceneManager();

        private static MapScene curMapScene;
        /// <summary>
        /// Null outside a map.
        /// </summary>
        public static MapScene CurMapScene => curMapScene == null ? null : curMapScene;

        public bool OnClearScene { get; private set; }
        private float clearWait;

        /// <summary>
        /// A new run: the first level of its difficulty.
        /// </summary>
        public void EnterMapScene(int difficulty)
        {
            var player = Player.GetPlayer();
            var levels = CsvManager.Instance.GetRunLevels((Difficulty)difficulty);
            if (player == null || levels.Count == 0)
            {
                Debug.LogError($"cannot enter map of difficulty {difficulty}");
                return;
            }
            player.CurLevelCount = 1;
            EnterLevel(levels[0], player, true);
        }

        /// <summary>
        /// A recovered run: back into the level it was in.
        /// </summary>
        public void EnterMapSceneAndContinueBattle(int difficulty)
        {
            var player = Player.GetPlayer();
            var level = player == null ? null : CsvManager.Instance.GetCsvLevel(player.CurLevelID);
            if (level == null)
            {
                EnterMapScene(difficulty);
                return;
            }
            EnterLevel(level, player, true);
        }

        /// <summary>
        /// From the lobby: the next level once the current one is finished, else the current one again.
        /// An endless run goes on past the last level with levels picked by its endless stream.
        /// </summary>
        public void EnterNextLevel()
        {
            var player = Player.GetPlayer();
            if (!player.CurLevelFinished)
            {
                EnterMapSceneAndContinueBattle((int)player.PlayerGameData.Difficulty);
                return;
            }
            var levels = CsvManager.Instance.GetRunLevels(player.PlayerGameData.Difficulty);
            if (player.EndlessMode && player.CurLevelCount >= levels.Count)
            {
                player.CurLevelCount++;
                EnterLevel(FC.GetRandomOne(levels, player.EndlessLevelSrand), player, true);
                return;
            }
            player.CurLevelCount = Mathf.Min(player.CurLevelCount + 1, levels.Count);
            EnterLevel(levels[player.CurLevelCount - 1], player, true);
        }

        /// <summary>
        /// The training map (the first Train level); the run's level progress is left as it is.
        /// </summary>
        public void EnterTrainMapScene()
        {
            foreach (var kv in CsvManager.Instance.GetCsvLevels())
            {
                if (kv.Value.map_mode == MapMode.Train)
                {
                    EnterLevel(kv.Value, Player.GetPlayer(), false);
                    return;
                }
            }
            Debug.LogError("no training map");
        }

        private void EnterLevel(CsvLevel level, Player player, bool runLevel)
        {
            ExitMapScene();
            OnClearScene = false;
            if (runLevel)
            {
                player.CurLevelID = level.id;
                player.CurCsvLevel = level;
                player.CurLevelFinished = false;
                player.LevelLooted.Clear();
                GameSaveManager.Instance.RecordPlayer();
            }
            player.Shell = player.MaxShell;
            curMapScene = new GameObject("MapScene").AddComponent<MapScene>();
            curMapScene.Init(level, player);
            LevelManager.I.StartLevel(level);
            foreach (var brain in player.Brains)
            {
                brain.ForeachNodeFromParent(n => n.StartEffect(), true);
                brain.ClearCount();
                GameDriver.I.RegUpdateNode(brain);
            }
            // Effect alphas follow the damage of the trees as they are now.
            GameData.GetData().SetAlphaData(player);
            var hub = SingletonObj<EventHub>.I;
            hub.NotifyEffectAlphaUpdated();
            hub.OnBattleEndWithOutLevel -= OnBattleEndWithOutLevel;
            hub.OnBattleEndWithOutLevel += OnBattleEndWithOutLevel;
            hub.OnWorkShopClose -= OnWorkShopClose;
            hub.OnWorkShopClose += OnWorkShopClose;
            battleNodes = NodesOnBrains(player);
            UIManager.Instance.ShowUIContent<UICombatStage>(nameof(UICombatStage), UILayerType.General).ShowUI();
        }

        /// <summary>
        /// The nodes started for the running battle: those on the brains at level start or at the last workshop close.
        /// </summary>
        private List<SkillNode> battleNodes = new List<SkillNode>();

        /// <summary>
        /// Every node on the player's brains, the brains included.
        /// </summary>
        private static List<SkillNode> NodesOnBrains(Player player)
        {
            var nodes = new List<SkillNode>();
            foreach (var brain in player.Brains)
            {
                brain.ForeachNodeFromParent(nodes.Add, true);
            }
            return nodes;
        }

        /// <summary>
        /// Workshop edits act in the running battle: nodes taken off the brains (recycled ones too) end, nodes
        /// put on them start, and the effect alphas follow the new trees, as at level start.
        /// </summary>
        private void OnWorkShopClose()
        {
            var player = Player.GetPlayer();
            if (CurMapScene == null || OnClearScene || player == null) return;
            var nodes = NodesOnBrains(player);
            foreach (var n in battleNodes)
            {
                if (!nodes.Contains(n) && !n.BattleEnd) n.EndEffect();
            }
            foreach (var n in nodes)
            {
                if (n.BattleEnd) n.StartEffect();
            }
            battleNodes = nodes;
            GameData.GetData().SetAlphaData(player);
            SingletonObj<EventHub>.I.NotifyEffectAlphaUpdated();
        }

        /// <summary>
        /// survived: the level's time is up; else the player died.
        /// </summary>
        public void EndBattle(bool survived)
        {
            ClearScene(survived ? LevelPassed : () => GameEnd(Player.GetPlayer(), false));
        }

        /// <summary>
        /// Leaving the training map.
        /// </summary>
        private void OnBattleEndWithOutLevel()
        {
            ClearScene(() => UIManager.Instance.ShowUIContent<UILobby>(nameof(UILobby), UILayerType.General).ShowUI());
        }

        /// <summary>
        /// Freezes time and waits (in real time) ClearTime or longer if effects ask, then clears the battle
        /// effects (the HUD closes), leaves the map, unfreezes and calls done.
        /// </summary>
        public void ClearScene(Action done)
        {
            if (OnClearScene || CurMapScene == null) return;
            GameDriver.I.TimeFreeze = true;
            OnClearScene = true;
            clearWait = ClearTime;
            GameDriver.I.StartCoroutine(Clearing(done));
        }

        private IEnumerator Clearing(Action done)
        {
            while (clearWait > 0)
            {
                yield return null;
                clearWait -= Time.unscaledDeltaTime;
            }
            SingletonObj<EventHub>.I.NotifyClearBattleEffect();
            OnClearScene = false;
            ExitMapScene();
            GameDriver.I.TimeFreeze = false;
            done();
        }

        public void AddEffectWaitTime(float t)
        {
            if (OnClearScene && t > clearWait) clearWait = t;
        }

        private void LevelPassed()
        {
            var p = Player.GetPlayer();
            p.CurLevelFinished = true;
            p.CurFinishedLevelCount++;
            if (!p.EndlessMode && p.CurLevelCount >= CsvManager.Instance.GetRunLevels(p.PlayerGameData.Difficulty).Count)
            {
                GameEnd(p, true);
                return;
            }
            p.PassLevelSkillNodeSelectChance++;
            // Gives the picks owed and opens the lobby.
            PlayerManager.I.ProvideSkillNodeRewardRemainds();
            GameSaveManager.Instance.RecordPlayer();
        }

        /// <summary>
        /// The run is over: the game data records it (a clear) and is saved, the run save keeps it in its
        /// summary phase, the summary shows.
        /// </summary>
        private void GameEnd(Player p, bool cleared)
        {
            p.Cleared = cleared;
            p.SummaryPhase = true;
            SingletonObj<EventHub>.I.NotifyGameEnd(p);
            GameDataManager.Instance.Save(GameData.GetData());
            UIManager.Instance.ShowUIContent<UISummary>(nameof(UISummary), UILayerType.General).ShowUI();
        }

        /// <summary>
        /// From the pause menu: the run is saved as it stands and the title shows.
        /// </summary>
        public void ReturnToTitle()
        {
            GameSaveManager.Instance.RecordPlayer();
            SingletonObj<EventHub>.I.NotifyClearBattleEffect();
            ExitMapScene();
            UIManager.Instance.ShowUIContent<UIStartGame>(nameof(UIStartGame), UILayerType.General).ShowUI();
        }

        /// <summary>
        /// Stops the brains and the level, removes the map and its actors (the player stays in the run).
        /// </summary>
        public void ExitMapScene()
        {
            LevelManager.I?.EndLevel();
            var player = Player.GetPlayer();
            if (player != null && GameDriver.I != null)
            {
                foreach (var brain in player.Brains)
                {
                    GameDriver.I.RegUpdateNode(brain, false);
                }
                foreach (var n in player.AllSkillNodes)
                {
                    if (!n.BattleEnd) n.EndEffect();
                }
            }
            if (curMapScene == null) return;
            foreach (var obj in curMapScene.GetComponentsInChildren<ActorObj>())
            {
                if (obj.Actor != null && !(obj.Actor is Player)) SingletonObj<ActorManager>.I.RemoveActor(obj.Actor, "ClearScene");
            }
            UnityEngine.Object.Destroy(curMapScene.gameObject);
            curMapScene = null;
        }
    }
}
