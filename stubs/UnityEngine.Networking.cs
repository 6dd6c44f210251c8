// Stand-in for the game engine's web requests (UnityEngine.Networking): UnityWebRequest and
// WWWForm handed on to HttpClient; results land on the player loop.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// Always an empty texture here, whatever was downloaded, while Unity decodes the received
        /// image.
        /// </summary>
        public static Texture2D GetContent(UnityWebRequest www) => new Texture2D();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, HttpMethod.Get) { downloadHandler = new DownloadHandlerTexture() };
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        readonly HttpMethod method;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        HttpContent content;

        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone { get; private set; }

        internal UnityWebRequest(string url, HttpMethod method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, HttpMethod.Get) { downloadHandler = new DownloadHandlerBuffer() };
        /// <summary>As in the engine, a DELETE has no download handler.</summary>
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, HttpMethod.Delete);
        public static UnityWebRequest Post(string uri, WWWForm formData) => Post(uri, formData.fields);
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => Post(uri, (IEnumerable<KeyValuePair<string, string>>)formFields);
        static UnityWebRequest Post(string uri, IEnumerable<KeyValuePair<string, string>> fields) =>
            new UnityWebRequest(uri, HttpMethod.Post) { downloadHandler = new DownloadHandlerBuffer(), content = new FormUrlEncodedContent(fields) };

        public void Dispose() => content?.Dispose();

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            var message = new HttpRequestMessage(method, url) { Content = content };
            // A content header such as Content-Type is refused by the request headers and silently
            // dropped here, unlike Unity, which sends it.
            foreach (var h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            client.SendAsync(message).ContinueWith(async task =>
            {
                long code = 0;
                string body = "", failure = null;
                try
                {
                    var response = await task;
                    code = (long)response.StatusCode;
                    body = await response.Content.ReadAsStringAsync();
                }
                catch (Exception e) { failure = e.GetBaseException().Message; }
                Engine.Post(() =>
                {
                    responseCode = code;
                    isNetworkError = failure != null;
                    // Unity's message also carries the reason phrase, as in "HTTP/1.1 404 Not
                    // Found", while this stub gives only the code.
                    error = failure ?? (code >= 400 ? "HTTP/1.1 " + code : null);
                    if (downloadHandler != null) downloadHandler.text = body;
                    isDone = op.isDone = true;
                });
            });
            return op;
        }
    }
}
