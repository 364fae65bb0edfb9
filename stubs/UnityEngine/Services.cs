// Stand-in for the Unity engine's web requests (UnityEngine.Networking) and the ad service (UnityEngine.Advertisements).
using System;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    /// <summary>Sends with HttpClient, which honours the http_proxy setting; the answer lands on the frame loop.</summary>
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string url;
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string url) => new UnityWebRequest { url = url };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            client.GetAsync(url).ContinueWith(async task =>
            {
                string body = null, fault = null;
                long code = 0;
                try
                {
                    HttpResponseMessage response = await task;
                    code = (long)response.StatusCode;
                    body = await response.Content.ReadAsStringAsync();
                }
                catch (Exception e) { fault = e.InnerException?.Message ?? e.Message; }
                Engine.Post(() =>
                {
                    downloadHandler.text = body ?? "";
                    isNetworkError = fault != null;
                    isHttpError = fault == null && code >= 400;
                    error = fault ?? (isHttpError ? "HTTP/1.1 " + code : null);
                    op.isDone = true;
                });
            });
            return op;
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    /// <summary>The ad service: ready after Initialize; Show answers on a later frame with NextResult.</summary>
    public static class Advertisement
    {
        static bool initialized;
        /// <summary>The result the next ads give (Finished unless a try sets Skipped or Failed).</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        public static void Initialize(string gameId, bool testMode) => initialized = true;
        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = NextResult;
            Engine.Post(() => options?.resultCallback?.Invoke(result));
        }
    }
}
