// Stand-in for UnityEngine.Networking.UnityWebRequest (GET of an http(s) URL, or a file:// URL or file path read at once): the Unity engine is not on these machines.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError }

        /// <summary>
        /// Requests here time out after ten seconds; Unity's default timeout of 0 means none.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        Task<string> task;

        public string url { get; }
        public DownloadHandler downloadHandler { get; }
        public bool isDone => task != null && task.IsCompleted;
        public Result result => !isDone ? Result.InProgress : task.Status == TaskStatus.RanToCompletion ? Result.Success : Result.ConnectionError;
        public string error => isDone && task.Status != TaskStatus.RanToCompletion ? task.Exception?.GetBaseException().Message ?? "cancelled" : null;

        UnityWebRequest(string url)
        {
            this.url = url;
            downloadHandler = new DownloadHandler(this);
        }

        internal string Text => isDone && task.Status == TaskStatus.RanToCompletion ? task.Result : null;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                // An HTTP error status faults this task and reads as ConnectionError, where Unity
                // gives ProtocolError.
                task = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                    ? http.GetStringAsync(url)
                    : Task.FromResult(File.ReadAllText(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url));
            }
            catch (Exception e)
            {
                task = Task.FromException<string>(e);
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        readonly UnityWebRequest request;

        internal DownloadHandler(UnityWebRequest r) { request = r; }
        public string text => request.Text;
    }

    /// <summary>
    /// What SendWebRequest returns; the game polls the request's isDone instead.
    /// </summary>
    public class UnityWebRequestAsyncOperation
    {
    }
}
