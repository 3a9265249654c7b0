using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Dradavio
{
    // Fetches today's challenge from ClientCfg.DailyChallengeUrl (http(s) URL or a file path). The result is
    // handed back on the game's update loop; a failed fetch or bad JSON calls onFailed.
    public class DailyChallengeManager : Swift.Component, IUpdate
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private Task<string> pending;
        private Action<DailyChallengeContent> onLoaded;
        private Action onFailed;

        public void LoadData(Action<DailyChallengeContent> onLoaded, Action onFailed)
        {
            this.onLoaded = onLoaded;
            this.onFailed = onFailed;
            var url = ClientCfg.DailyChallengeUrl;
            try
            {
                if (string.IsNullOrEmpty(url)) throw new InvalidOperationException("no daily challenge url");
                pending = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                    ? http.GetStringAsync(url)
                    : Task.FromResult(File.ReadAllText(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url));
            }
            catch (Exception e)
            {
                pending = Task.FromException<string>(e);
            }
            GameDriver.I.RegUpdate(this);
        }

        public void OnUpdate(float deltaTime)
        {
            if (pending == null || !pending.IsCompleted) return;
            var task = pending;
            var ok = onLoaded;
            var fail = onFailed;
            pending = null;
            onLoaded = null;
            onFailed = null;
            GameDriver.I.RegUpdate(this, false);

            DailyChallengeContent content = null;
            if (task.Status == TaskStatus.RanToCompletion)
            {
                try
                {
                    content = JsonSerializer.Deserialize<DailyChallengeContent>(task.Result, new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true });
                }
                catch (JsonException e)
                {
                    Debug.LogWarning("daily challenge data: " + e.Message);
                }
            }
            else
            {
                Debug.LogWarning("daily challenge fetch failed: " + task.Exception?.GetBaseException().Message);
            }
            if (content != null) ok?.Invoke(content);
            else fail?.Invoke();
        }
    }
}
