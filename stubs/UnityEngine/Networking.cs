// Stand-in for the game engine (UnityEngine.Networking and WWW): real HTTP through HttpClient (file:// read from disk). A request
// runs in the background and, as in the engine, is not done in the frame it was sent in; from the next frame on, the first time
// the game asks whether it is done, the answer waits for it to finish, so a run does not depend on how fast the server is.
// Nothing listening fails fast with an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class HttpResult
    {
        internal long code;
        internal byte[] data = new byte[0];
        internal string error;
        internal bool networkError;
        internal string status;
    }

    internal static class Http
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(10) })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        // A request that gets no answer within a minute ends with "The request timed out." (as the engine reports it).
        internal static Task<HttpResult> Send(string method, string url, byte[] body, string contentType, IEnumerable<KeyValuePair<string, string>> headers)
        {
            return Task.Run(async () =>
            {
                HttpResult result = new HttpResult();
                try
                {
                    Uri uri = new Uri(url);
                    if (uri.IsFile)
                    {
                        result.data = await File.ReadAllBytesAsync(uri.LocalPath);
                        result.code = 200;
                        return result;
                    }
                    using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType)) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                    }
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(60));
                    using HttpResponseMessage response = await client.SendAsync(request, cts.Token);
                    result.code = (long)response.StatusCode;
                    result.status = response.ReasonPhrase;
                    result.data = await response.Content.ReadAsByteArrayAsync(cts.Token);
                    if (result.code >= 400) result.error = "HTTP/1.1 " + result.code + " " + response.ReasonPhrase;
                }
                catch (OperationCanceledException)
                {
                    result.networkError = true;
                    result.error = "The request timed out.";
                }
                catch (HttpRequestException e) when (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.HostNotFound)
                {
                    result.networkError = true;
                    result.error = "Cannot resolve destination host";
                }
                catch (Exception e) when (e is HttpRequestException || e is IOException || e is UriFormatException || e is UnauthorizedAccessException)
                {
                    result.networkError = true;
                    result.error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
                }
                return result;
            });
        }
    }

    public class UploadHandler
    {
        internal byte[] m_Data;
        internal string m_ContentType;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.m_Data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];

        public string text { get { return System.Text.Encoding.UTF8.GetString(this.m_Data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest m_Request;

        internal override bool IsDone() { return this.m_Request.Finish(); }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string url, method;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        Task<HttpResult> task;
        HttpResult result;
        UnityWebRequestAsyncOperation operation;
        int frame;

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        // Form-encoded like the engine; the game may replace the upload handler before sending.
        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            byte[] data = System.Text.Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? string.Empty));
            request.uploadHandler = new UploadHandlerRaw(data) { m_ContentType = "application/x-www-form-urlencoded" };
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            this.headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            this.headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the operation from the first call, whereas the engine allows
            // only one call per request.
            if (this.operation != null) return this.operation;
            string contentType = this.uploadHandler?.m_ContentType;
            foreach (KeyValuePair<string, string> h in this.headers)
            {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
            }
            this.task = Http.Send(this.method, this.url, this.uploadHandler?.m_Data, contentType, this.headers);
            this.frame = Time.frameCount;
            this.operation = new UnityWebRequestAsyncOperation { m_Request = this };
            return this.operation;
        }

        // Waits for the answer (see the file's header) and completes the operation.
        internal bool Finish()
        {
            if (this.result != null) return true;
            if (this.task == null || Time.frameCount <= this.frame) return false;
            this.result = this.task.GetAwaiter().GetResult();
            this.downloadHandler.m_Data = this.result.data;
            this.operation.Complete();
            return true;
        }

        public string error { get { return this.Finish() ? this.result.error : null; } }
        public bool isNetworkError { get { return this.Finish() && this.result.networkError; } }

        /// <summary>
        /// Releases nothing here, whereas the engine's Dispose frees the resources the request
        /// holds.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    // The older web request: starts at once (GET, or POST with postData); a coroutine may yield it until it is done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string url;
        readonly Task<HttpResult> task;
        readonly int frame = Time.frameCount;
        HttpResult result;
        Texture2D texture_;

        public WWW(string url) : this(url, null, new Dictionary<string, string>()) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            headers = headers ?? new Dictionary<string, string>();
            headers.TryGetValue("Content-Type", out string contentType);
            this.task = Http.Send(postData == null ? "GET" : "POST", url, postData, contentType ?? "application/x-www-form-urlencoded", headers);
        }

        HttpResult Result { get { return this.result ?? (this.result = this.task.GetAwaiter().GetResult()); } }

        public override bool keepWaiting { get { return !this.isDone; } }
        public bool isDone { get { return Time.frameCount > this.frame && this.Result != null; } }

        // The engine's WWW reports "<code> <reason>" for HTTP errors.
        public string error
        {
            get
            {
                HttpResult r = this.Result;
                return r.networkError ? r.error : r.code >= 400 ? r.code + " " + r.status : null;
            }
        }

        public string text { get { return System.Text.Encoding.UTF8.GetString(this.Result.data); } }

        public Texture2D texture { get { return this.texture_ ?? (this.texture_ = Texture2D.FromPng(this.Result.data)); } }

        /// <summary>
        /// Does not read the downloaded bytes; it makes a new clip and sets only its name, from the
        /// URL's file name, whereas the engine builds the clip from the downloaded audio data.
        /// </summary>
        public AudioClip GetAudioClip() { return new AudioClip { name = System.IO.Path.GetFileNameWithoutExtension(this.url) }; }

        public void Dispose() { }
    }
}
