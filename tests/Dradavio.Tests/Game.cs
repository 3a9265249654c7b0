using System;
using System.IO;
using Dradavio;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dradavio.Tests
{
    // Starts the game as the example host does: a fresh engine world, an empty data folder, the GameDriver.
    public static class Game
    {
        public static string DataPath { get; private set; }

        // GameDataManager.path is fixed at the first touch of the type, which may come before any Start: give it a
        // folder of this process, not the engine's shared default (other test runs delete and write theirs).
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => EngineHost.PersistentDataPath = Directory.CreateTempSubdirectory("dradavio").FullName;

        public static void Start(string dataPath = null, params string[] args)
        {
            EngineHost.Reset();
            InputHost.ReleaseAll();
            // The engine's Random is seeded per process: a fixed seed keeps each test's effects the same run to run.
            UnityEngine.Random.InitState(0);
            // A fresh start as in a new process: the game's singletons (the event hub among them) are made again.
            var all = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            foreach (var t in typeof(GameDriver).Assembly.GetTypes())
            {
                if (t.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (var f in t.GetFields(all))
                {
                    if (f.FieldType == t && !f.IsInitOnly && !f.IsLiteral)
                    {
                        f.SetValue(null, null);
                    }
                }
                if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    typeof(SingletonObj<>).MakeGenericType(t).GetField("instance", all).SetValue(null, null);
                }
            }
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("dradavio").FullName;
            EngineHost.PersistentDataPath = DataPath;
            // GameDataManager.path keeps its first folder for the process: a fresh start drops its save.
            if (dataPath == null) File.Delete(GameDataManager.path);
            ClientCfg.CommandLineArgs = args;
            new GameObject("GameDriver").AddComponent<GameDriver>();
            Frames(1);
        }

        // Boot to the title menu (logo, loading).
        public static UIStartGame Title(string dataPath = null, params string[] args)
        {
            Start(dataPath, args);
            Frames(300);
            return UnityEngine.Object.FindObjectOfType<UIStartGame>();
        }

        // A new run as the difficulty screen starts it (character 1), then a few frames into the first level.
        public static Player NewRun(Difficulty difficulty = Difficulty.Easy, int characterId = 1)
        {
            Title();
            UISelectDifficulty.CreateNewGame(characterId, difficulty, false, false, false, null);
            Frames(5);
            return Player.GetPlayer();
        }

        // A new run whose first level is ended at once (the level-pass pick goes to the inventory), then the
        // lobby's Train entry: the player on the training map, the tutorial closed.
        public static Player TrainRun()
        {
            var p = NewRun();
            Key("Escape");
            MapSceneManager.Instance.EndBattle(true);
            // The clear takes a second, longer while effects ask for time.
            for (int i = 0; i < 600 && !(EngineHost.Find("General/UILobby")?.activeInHierarchy ?? false); i++)
            {
                Frames(1);
            }
            // the pick may have been a second brain: the workshop tests start from one
            p.Brains.RemoveRange(1, p.Brains.Count - 1);
            UnityEngine.EventSystems.PointerHost.Click(EngineHost.Find("General/UILobby/TrainBtn"));
            Frames(5);
            return p;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                EngineHost.Step(1 / 60f);
            }
        }

        public static void Key(string name)
        {
            InputHost.Press(name);
            Frames(2);
        }

        public static string Screen => EngineHost.Dump();
    }
}
