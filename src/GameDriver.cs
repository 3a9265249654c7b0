using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// The game's start: the first MonoBehaviour the engine runs. Awake builds the core and its
    /// managers, the UI and the input, then shows the logo. Update drives the registered IUpdate
    /// objects and IUpdateNode brains (both paused while TimeFreeze). Quitting saves the game data.
    /// </summary>
    public class GameDriver : MonoBehaviour
    {
        public static GameDriver I { get; private set; }

        private bool timeFreeze;
        /// <summary>
        /// Setting it raises OnGameFreeze when the value changes.
        /// </summary>
        public bool TimeFreeze
        {
            get => timeFreeze;
            set
            {
                if (timeFreeze == value)
                {
                    return;
                }
                timeFreeze = value;
                SingletonObj<EventHub>.I.NotifyGameFreeze(value);
            }
        }

        private readonly List<IUpdate> updates = new List<IUpdate>();
        private readonly HashSet<IUpdate> updateSet = new HashSet<IUpdate>();
        private readonly List<IUpdateNode> nodes = new List<IUpdateNode>();
        private readonly HashSet<IUpdateNode> nodeSet = new HashSet<IUpdateNode>();
        private readonly List<IUpdate> updateBuf = new List<IUpdate>();
        private readonly List<IUpdateNode> nodeBuf = new List<IUpdateNode>();

        void Awake()
        {
            I = this;
            DontDestroyOnLoad(gameObject);

            // Init order is the order added: the tables first, then the save (GameDataManager.Load reads them).
            var core = new GameCore();
            core.Add(new CsvManager());
            core.Add(new GameDataManager());
            core.Add(new LevelManager());
            core.Add(new DailyChallengeManager());
            core.Init();

            // Both make their object on first use.
            _ = UIManager.Instance;
            _ = CustomInputManager.Instance;

            UIManager.Instance.ShowUIContent<UIStartAni>(nameof(UIStartAni), UILayerType.General).ShowUI();
        }

        public void RegUpdate(IUpdate u, bool reg = true) => Reg(updates, updateSet, u, reg);

        public void RegUpdateNode(IUpdateNode n, bool reg = true) => Reg(nodes, nodeSet, n, reg);

        /// <summary>
        /// Registering twice keeps one entry.
        /// </summary>
        private static void Reg<T>(List<T> list, HashSet<T> set, T item, bool reg)
        {
            if (reg)
            {
                if (set.Add(item))
                {
                    list.Add(item);
                }
            }
            else if (set.Remove(item))
            {
                list.Remove(item);
            }
        }

        void Update()
        {
            if (TimeFreeze)
            {
                return;
            }
            float dt = Time.deltaTime;
            // Iterates a copy: objects may register or leave during the calls. One that left
            // earlier in this frame, or was destroyed, is skipped.
            updateBuf.Clear();
            updateBuf.AddRange(updates);
            foreach (var u in updateBuf)
            {
                if (!updateSet.Contains(u))
                {
                    continue;
                }
                if (u is Object o && o == null)
                {
                    RegUpdate(u, false);
                    continue;
                }
                u.OnUpdate(dt);
            }
            nodeBuf.Clear();
            nodeBuf.AddRange(nodes);
            foreach (var n in nodeBuf)
            {
                if (nodeSet.Contains(n))
                {
                    n.UpDate(dt);
                }
            }
        }

        void LateUpdate()
        {
            BugReporter.Instance.FlushReports();
        }

        /// <summary>
        /// Writes the game data (settings, unlocks, clears); a run's end writes it too (MapSceneManager).
        /// </summary>
        void OnApplicationQuit()
        {
            GameDataManager.Instance?.Save(GameData.GetData());
        }

        void OnDestroy()
        {
            if (I == this)
            {
                I = null;
            }
        }
    }
}
