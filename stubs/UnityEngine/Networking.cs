// Stand-in for the game engine's web requests (UnityEngine.Networking.UnityWebRequest, WWWForm):
// real HTTP through HttpClient, which honours the standard proxy settings.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone => task.IsCompleted;
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly HttpMethod _method;
        private readonly WWWForm _form;

        private UnityWebRequest(string url, HttpMethod method, WWWForm form)
        {
            this.url = url;
            _method = method;
            _form = form;
        }

        public string url { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, HttpMethod.Get, null);

        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, HttpMethod.Post, form);

        // The response is released as soon as it is read; the stand-in holds nothing else to free.
        public void Dispose() { }

        public UnityWebRequestAsyncOperation Send() => new UnityWebRequestAsyncOperation { task = Run() };

        private async Task Run()
        {
            try
            {
                var request = new HttpRequestMessage(_method, url);
                if (_form != null) request.Content = new FormUrlEncodedContent(_form.fields);
                using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    responseCode = (long)response.StatusCode;
                    downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException)
            {
                isNetworkError = true;
            }
        }
    }
}
