/*
 * LoadData starts one GET and registers for updates. OnUpdate polls until the request is done,
 * then clears its fields and unregisters before any callback runs. It then parses the body as
 * DailyChallengeContent, public fields included, and disposes the request. The content counts as
 * loaded only if its CharacterID names a known character.
 */
using System;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Dradavio
{
    /// <summary>
    /// Fetches today's challenge from ClientCfg.DailyChallengeUrl through UnityWebRequest. The result is
    /// handed back on the game's update loop; a failed fetch or bad JSON calls onFailed.
    /// </summary>
    public class DailyChallengeManager : Swift.Component, IUpdate
    {
        private UnityWebRequest request;
        private Action<DailyChallengeContent> onLoaded;
        private Action onFailed;

        /// <summary>
        /// Each call replaces any pending request and callbacks, so only the latest caller hears
        /// back.
        /// </summary>
        public void LoadData(Action<DailyChallengeContent> onLoaded, Action onFailed)
        {
            this.onLoaded = onLoaded;
            this.onFailed = onFailed;
            request = UnityWebRequest.Get(ClientCfg.DailyChallengeUrl);
            request.SendWebRequest();
            GameDriver.I.RegUpdate(this);
        }

        public void OnUpdate(float deltaTime)
        {
            if (request == null || !request.isDone) return;
            var r = request;
            var ok = onLoaded;
            var fail = onFailed;
            // Clearing the fields and unregistering before the callbacks lets a callback call
            // LoadData again without its new fetch being wiped.
            request = null;
            onLoaded = null;
            onFailed = null;
            GameDriver.I.RegUpdate(this, false);

            DailyChallengeContent content = null;
            if (r.result == UnityWebRequest.Result.Success)
            {
                try
                {
                    content = JsonSerializer.Deserialize<DailyChallengeContent>(r.downloadHandler.text, new JsonSerializerOptions { IncludeFields = true });
                }
                catch (JsonException e)
                {
                    Debug.LogWarning("daily challenge data: " + e.Message);
                }
            }
            else
            {
                Debug.LogWarning("daily challenge fetch failed: " + r.error);
            }
            r.Dispose();
            // Null content, which comes from a failed fetch, bad JSON or a literal JSON null, or
            // an unknown CharacterID all go to onFailed.
            if (content != null && CsvManager.Instance.GetCsvCharacter(content.CharacterID) != null) ok?.Invoke(content);
            else fail?.Invoke();
        }
    }
}
