// Stand-in for UnityEngine.Networking.UnityWebRequest: a GET of a file:// or http:// address.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError
        }

        readonly string url;

        UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        /// <summary>
        /// The request runs to its end before this returns, whereas Unity's returns at once and
        /// finishes on later frames.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            (downloadHandler.text, error) = Fetch(url);
            // A failing HTTP status gives ConnectionError here, where Unity gives ProtocolError.
            result = error == null ? Result.Success : Result.ConnectionError;
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        internal static (string text, string error) Fetch(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) return (File.ReadAllText(uri.LocalPath), null);
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
                HttpResponseMessage response = client.GetAsync(uri).Result;
                if (!response.IsSuccessStatusCode) return (null, "HTTP/1.1 " + (int)response.StatusCode);
                return (response.Content.ReadAsStringAsync().Result, null);
            }
            catch (Exception e)
            {
                return (null, e.GetBaseException().Message);
            }
        }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }
}
