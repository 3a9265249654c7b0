using UnityEngine;

namespace Dradavio
{
    // The level being played: its table row and the seconds it has run (paused with the game's update loop).
    public class LevelManager : Swift.Component, IUpdate
    {
        public static LevelManager I => GameCore.I?.Get<LevelManager>();

        public CsvLevel CurCsvLevel { get; private set; }
        public float Elapsed { get; private set; }
        public bool InBattle { get; private set; }
        public bool OnTrainMode => InBattle && CurCsvLevel != null && CurCsvLevel.map_mode == MapMode.Train;

        public void StartLevel(CsvLevel level)
        {
            CurCsvLevel = level;
            Elapsed = 0;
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
            if (InBattle) Elapsed += deltaTime;
        }
    }
}
