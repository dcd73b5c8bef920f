// Part of the Unity engine stand-in (stubs/UnityEngine): web requests, done for real with HttpClient.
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
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    /// <summary>
    /// This stub's operation has no isDone or progress, which Unity's AsyncOperation offers. The
    /// task field is all it carries.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        private readonly string url;
        private readonly HttpMethod method;
        private readonly WWWForm form;

        public int timeout;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string url, HttpMethod method, WWWForm form)
        {
            this.url = url;
            this.method = method;
            this.form = form;
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, HttpMethod.Get, null);
        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, HttpMethod.Post, form);

        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Task.Run(Send) };

        private async Task Send()
        {
            using var client = new HttpClient();
            if (timeout > 0) client.Timeout = TimeSpan.FromSeconds(timeout);
            try
            {
                var request = new HttpRequestMessage(method, url);
                if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
                HttpResponseMessage response = await client.SendAsync(request);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (result == Result.ProtocolError) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        /// <summary>
        /// The body is empty here, while Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
