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

        public static void Start(string dataPath = null, params string[] args)
        {
            EngineHost.Reset();
            InputHost.ReleaseAll();
            // The event hub outlives the engine world: drop the listeners of the last test's objects.
            typeof(SingletonObj<EventHub>).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("dradavio").FullName;
            EngineHost.PersistentDataPath = DataPath;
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
