using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    // Enters and leaves battle maps. Clearing a scene waits for the effects still playing (AddEffectWaitTime).
    public class MapSceneManager : IUpdate
    {
        private static MapSceneManager instance;
        public static MapSceneManager Instance => instance ??= new MapSceneManager();

        private static MapScene curMapScene;
        // Null outside a map.
        public static MapScene CurMapScene => curMapScene == null ? null : curMapScene;

        public bool OnClearScene { get; private set; }
        private float clearWait;
        private Action onCleared;

        // A new run: its first level (the difficulty is the player's; levels are shared).
        public void EnterMapScene(int difficulty)
        {
            var player = Player.GetPlayer();
            var levels = CsvManager.Instance.GetRunLevels();
            if (player == null || levels.Count == 0)
            {
                Debug.LogError($"cannot enter map of difficulty {difficulty}");
                return;
            }
            player.CurLevelCount = 1;
            player.CurLevelFinished = false;
            EnterLevel(levels[0], player, true);
        }

        // A recovered run: back into the level it was in.
        public void EnterMapSceneAndContinueBattle(int difficulty)
        {
            var player = Player.GetPlayer();
            var level = player == null ? null : CsvManager.Instance.GetCsvLevel(player.CurLevelID);
            if (level == null)
            {
                EnterMapScene(difficulty);
                return;
            }
            player.CurLevelFinished = false;
            EnterLevel(level, player, true);
        }

        // The training map (the first Train level); the run's level progress is left as it is.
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
            if (runLevel)
            {
                player.CurLevelID = level.id;
                player.CurCsvLevel = level;
                GameSaveManager.Instance.RecordPlayer();
            }
            curMapScene = new GameObject("MapScene").AddComponent<MapScene>();
            curMapScene.Init(level, player);
            LevelManager.I.StartLevel(level);
            UIManager.Instance.ShowUIContent<UICombatStage>(nameof(UICombatStage), UILayerType.General).ShowUI();
        }

        // Ends the battle effects, waits for those that ask for time, then leaves the map and calls done.
        public void ClearScene(Action done)
        {
            OnClearScene = true;
            clearWait = 0;
            onCleared = done;
            LevelManager.I?.EndLevel();
            SingletonObj<EventHub>.I.NotifyClearBattleEffect();
            GameDriver.I.RegUpdate(this);
        }

        public void AddEffectWaitTime(float t)
        {
            if (OnClearScene && t > clearWait) clearWait = t;
        }

        public void OnUpdate(float deltaTime)
        {
            if (!OnClearScene) return;
            clearWait -= deltaTime;
            if (clearWait > 0) return;
            OnClearScene = false;
            GameDriver.I.RegUpdate(this, false);
            ExitMapScene();
            var done = onCleared;
            onCleared = null;
            done?.Invoke();
        }

        // Removes the map and its actors (the player stays in the run).
        public void ExitMapScene()
        {
            LevelManager.I?.EndLevel();
            if (curMapScene == null) return;
            foreach (var kv in new List<KeyValuePair<int, ActorObj>>(curMapScene.ActorDic))
            {
                var actor = kv.Value == null ? null : kv.Value.Actor;
                if (actor != null && !(actor is Player)) SingletonObj<ActorManager>.I.RemoveActor(actor, "ClearScene");
            }
            UnityEngine.Object.Destroy(curMapScene.gameObject);
            curMapScene = null;
        }
    }
}
