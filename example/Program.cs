// Example host: plays Unity's part for the game. It starts the game, runs frames and feeds input typed on stdin.
// Usage: dotnet run --project example -- [--data DIR] [--daily URL] [game arguments, e.g. "-fps 30"] < commands
using System;
using System.Collections.Generic;
using System.Globalization;
using Dradavio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// This fixed step is passed to every EngineHost.Step call here, so 60 stepped frames add
        /// up to one second of deltas.
        /// </summary>
        private const float Frame = 1 / 60f;
        private const string Usage = "commands: frames N | key NAME | hold NAME | release NAME | pad BUTTON | stick X Y"
            + " | click PATH | hover PATH | drag PATH PATH | screen | quit";

        public static int Main(string[] args)
        {
            var gameArgs = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                // "--data" counts only when a value follows, and ++i skips that value. A trailing
                // "--data" with nothing after it is passed to the game as an ordinary argument.
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    EngineHost.PersistentDataPath = args[++i];
                }
                else
                {
                    // --daily URL stays among the game's arguments, for ClientCfg to read.
                    gameArgs.Add(args[i]);
                }
            }
            // This is set before the GameDriver exists or any frame has been stepped.
            ClientCfg.CommandLineArgs = gameArgs.ToArray();

            new GameObject("GameDriver").AddComponent<GameDriver>();
            // Stepping one frame right after creating the driver lets it run once before the first
            // command is read.
            EngineHost.Step(Frame);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with '#' are skipped without an echo, so command
                // files can hold comments.
                if (line.Length == 0 || line.StartsWith('#')) continue;
                Console.WriteLine("> " + line);
                // The game may quit itself (Application.Quit).
                if (!Run(line) || EngineHost.QuitRequested) break;
            }
            // Reached on "quit", at the end of stdin, or when the game asks to quit.
            EngineHost.Quit();
            return 0;
        }

        // Runs one command; false on quit.
        private static bool Run(string line)
        {
            // A null separator array splits on any whitespace. The line is already trimmed and
            // non-empty, so parts[0] always exists.
            var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // arg is the rest of the line after the command word, keeping inner spaces. For
            // example, "click Canvas/Main Menu" gives "Canvas/Main Menu". It is null when there is
            // only the command word.
            string arg = parts.Length > 1 ? line.Substring(parts[0].Length).Trim() : null;
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "screen":
                    Console.WriteLine(EngineHost.Dump());
                    return true;
                // A non-numeric or extra argument fails this guard and falls through to the usage
                // text. A zero or negative N steps nothing.
                case "frames" when parts.Length == 2 && int.TryParse(parts[1], out int n):
                    for (int i = 0; i < n; i++) EngineHost.Step(Frame);
                    return true;
                case "key" when arg != null:
                case "pad" when arg != null:
                    // "pad south" is passed on as "pad.south". An unknown name prints a message
                    // and steps no frame.
                    if (!Input(InputHost.Press, parts[0] == "pad" ? "pad." + arg : arg)) return true;
                    // The press frame, then the release frame, so the same key can be pressed again next.
                    EngineHost.Step(Frame);
                    EngineHost.Step(Frame);
                    return true;
                case "hold" when arg != null:
                    // hold and release step no frame, so several of them can be combined before a
                    // "frames" command.
                    Input(InputHost.Hold, arg);
                    return true;
                case "release" when arg != null:
                    Input(InputHost.Release, arg);
                    return true;
                // Invariant culture means "0.5" parses in any locale. A malformed number falls
                // through to the usage text.
                case "stick" when parts.Length == 3 && TryFloat(parts[1], out float x) && TryFloat(parts[2], out float y):
                    InputHost.Stick(x, y);
                    return true;
                case "click" when arg != null:
                case "hover" when arg != null:
                    var go = Find(arg);
                    if (go == null) return true;
                    if (parts[0] == "click") PointerHost.Click(go);
                    else PointerHost.Hover(go);
                    EngineHost.Step(Frame);
                    return true;
                // drag takes its paths from parts[1] and parts[2], so unlike click and hover its
                // paths cannot contain spaces.
                case "drag" when parts.Length == 3:
                    var from = Find(parts[1]);
                    var to = Find(parts[2]);
                    if (from == null || to == null) return true;
                    PointerHost.Drag(from, to);
                    EngineHost.Step(Frame);
                    return true;
                default:
                    Console.WriteLine(Usage);
                    return true;
            }
        }

        // Sets a key or control; false, with a message, for a name the input stand-in does not know.
        private static bool Input(Action<string> set, string name)
        {
            // Only an ArgumentException is treated as an unknown name; any other exception
            // propagates out of Run.
            try
            {
                set(name);
                return true;
            }
            catch (ArgumentException)
            {
                Console.WriteLine("unknown key " + name);
                return false;
            }
        }

        private static GameObject Find(string path)
        {
            var go = EngineHost.Find(path);
            if (go == null) Console.WriteLine("no object " + path);
            return go;
        }

        private static bool TryFloat(string s, out float v) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
    }
}
