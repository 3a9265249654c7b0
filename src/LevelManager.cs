using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The level being played: its table row and the seconds it has run (on the game's update loop, so it
    /// stops while time is frozen). Sends the enemy waves and the boss wave, refills the training dummies,
    /// and ends the level when its duration is up.
    /// </summary>
    public class LevelManager : Swift.Component, IUpdate
    {
        public static LevelManager I => GameCore.I?.Get<LevelManager>();

        public CsvLevel CurCsvLevel { get; private set; }
        public float Elapsed { get; private set; }
        public bool InBattle { get; private set; }
        public bool OnTrainMode => InBattle && CurCsvLevel != null && CurCsvLevel.map_mode == MapMode.Train;

        private float nextWave;
        private bool bossCame;

        public void StartLevel(CsvLevel level)
        {
            CurCsvLevel = level;
            Elapsed = 0;
            nextWave = 0;
            bossCame = false;
            InBattle = true;
            GameDriver.I?.RegUpdate(this);
        }

        public void EndLevel()
        {
            InBattle = false;
            GameDriver.I?.RegUpdate(this, false);
        }

        public void OnUpdate(float deltaTime)
        {
            var scene = MapSceneManager.CurMapScene;
            if (!InBattle || scene == null) return;
            Elapsed += deltaTime;
            var level = CurCsvLevel;
            var srand = Player.GetPlayer().BattleSRandom;
            if (OnTrainMode)
            {
                if (Elapsed >= nextWave)
                {
                    nextWave = Elapsed + TrainInterval(GameData.GetData().TrainFrequencyOption);
                    RefillDummies(scene, level, srand);
                }
                return;
            }
            if (level.spawn_interval > 0 && Elapsed >= nextWave)
            {
                nextWave += level.spawn_interval;
                scene.SpawnWave(level.enemies, srand);
            }
            if (!bossCame && level.boss > 0 && Elapsed >= level.boss_time)
            {
                bossCame = true;
                scene.SpawnWave(new[] { level.boss }, srand);
                SingletonObj<EventHub>.I.NotifyBossFormation();
            }
            if (Elapsed * 1000 >= level.duration)
            {
                MapSceneManager.Instance.EndBattle(true);
            }
        }

        /// <summary>
        /// Dummies killed since the last refill come back near the player, with the HP the training setting asks for.
        /// </summary>
        private static void RefillDummies(MapScene scene, CsvLevel level, Swift.SRandom srand)
        {
            int alive = 0;
            foreach (var a in scene.MapRoomData.Actors)
            {
                if (a.Team == Team.Enemy) alive++;
            }
            if (alive >= level.enemies.Count) return;
            var ids = level.enemies.GetRange(0, level.enemies.Count - alive);
            int hp = TrainHP(GameData.GetData().TrainHPOption);
            foreach (var a in scene.SpawnWave(ids, srand, 2.5f))
            {
                a.MaxHP = a.HP = hp;
            }
        }

        public static int TrainHP(TrainHPOption o) => o switch
        {
            TrainHPOption.Low => 50,
            TrainHPOption.Middle => 200,
            TrainHPOption.High => 1000,
            _ => 5000,
        };

        /// <summary>
        /// Seconds between dummy refills.
        /// </summary>
        public static float TrainInterval(TrainFrequencyOption o) => o switch
        {
            TrainFrequencyOption.Low => 6,
            TrainFrequencyOption.High => 1,
            _ => 3,
        };
    }
}
