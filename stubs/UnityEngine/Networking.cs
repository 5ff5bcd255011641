// Stand-in for the Unity engine's web requests (UnityEngine.Networking): a real HTTP GET. When the environment
// variable UNITY_WEB_ORIGIN is set (e.g. http://127.0.0.1:8080), it replaces the scheme, host and port of every
// request, so the server that the code names is reached on this machine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient();
        readonly string url;

        public UnityWebRequest(string url) { this.url = url; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public Result result { get; private set; }

        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var target = new Uri(url);
            string origin = Environment.GetEnvironmentVariable("UNITY_WEB_ORIGIN");
            if (!string.IsNullOrEmpty(origin)) target = new Uri(new Uri(origin), target.PathAndQuery);
            return new UnityWebRequestAsyncOperation(Task.Run(async () =>
            {
                try
                {
                    downloadHandler.text = await client.GetStringAsync(target);
                    result = Result.Success;
                }
                catch (HttpRequestException e)
                {
                    error = e.Message;
                    result = e.StatusCode.HasValue ? Result.ProtocolError : Result.ConnectionError;
                }
            }));
        }

        /// <summary>
        /// Nothing native to release here.
        /// </summary>
        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly Task task;

        internal UnityWebRequestAsyncOperation(Task task) { this.task = task; }

        public override bool isDone => task.IsCompleted;
    }
}
