using System;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Client settings from the platform and the command line.
    /// </summary>
    public static class ClientCfg
    {
        public const string DefaultDailyChallengeUrl = "http://localhost:8080/daily-challenge.json";

        public static string PERSISTENT_PATH => Application.persistentDataPath;

        /// <summary>
        /// The process arguments; a host may replace them.
        /// </summary>
        public static string[] CommandLineArgs = Environment.GetCommandLineArgs();

        /// <summary>
        /// "--daily URL" on the command line, else the default.
        /// </summary>
        public static string DailyChallengeUrl
        {
            get
            {
                int i = Array.IndexOf(CommandLineArgs, "--daily");
                return i >= 0 && i + 1 < CommandLineArgs.Length ? CommandLineArgs[i + 1] : DefaultDailyChallengeUrl;
            }
        }
    }
}
