using System;
using UnityEngine;

namespace Dradavio
{
    // Client settings from the platform and the command line.
    public static class ClientCfg
    {
        public const string DefaultDailyChallengeUrl = "http://localhost:8080/daily-challenge.json";

        public static string PERSISTENT_PATH => Application.persistentDataPath;

        // The process arguments; a host may replace them.
        public static string[] CommandLineArgs = Environment.GetCommandLineArgs();

        private static string dailyChallengeUrl;
        // "--daily URL" or "--daily=URL" on the command line, else the default; a host may set it.
        public static string DailyChallengeUrl
        {
            get
            {
                if (dailyChallengeUrl != null)
                {
                    return dailyChallengeUrl;
                }
                for (int i = 0; i < CommandLineArgs.Length; i++)
                {
                    if (CommandLineArgs[i] == "--daily" && i + 1 < CommandLineArgs.Length)
                    {
                        return CommandLineArgs[i + 1];
                    }
                    if (CommandLineArgs[i].StartsWith("--daily=", StringComparison.Ordinal))
                    {
                        return CommandLineArgs[i].Substring("--daily=".Length);
                    }
                }
                return DefaultDailyChallengeUrl;
            }
            set => dailyChallengeUrl = value;
        }
    }
}
