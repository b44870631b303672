// Stand-in for the Unity engine: WWW and UnityWebRequest. Requests are real HTTP (HttpClient), or
// file reads for file:// URLs, run on the thread pool; coroutines poll isDone each frame.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A GET, or a POST when postData is given; yield it to wait until it is done.</summary>
    public class WWW : CustomYieldInstruction
    {
        internal static readonly HttpClient Client = new HttpClient(new Redirector());
        readonly Task m_Task;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            m_Task = Task.Run(() => Send(url, postData));
        }

        /// <summary>Null on success, else the failure or "404 Not Found".</summary>
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public bool isDone => m_Task.IsCompleted;
        public override bool keepWaiting => !isDone;

        /// <summary>Sends a request to the address that Host.Redirects gives for its URL.</summary>
        sealed class Redirector : DelegatingHandler
        {
            public Redirector() : base(new HttpClientHandler()) { }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                foreach (var redirect in Host.Redirects)
                    if (request.RequestUri.AbsoluteUri.StartsWith(redirect.Key))
                        request.RequestUri = new Uri(redirect.Value + request.RequestUri.AbsoluteUri.Substring(redirect.Key.Length));
                // A file:// URL is read from disk; a missing file fails the request.
                if (request.RequestUri.IsFile)
                    return Task.FromResult(new HttpResponseMessage { Content = new ByteArrayContent(File.ReadAllBytes(request.RequestUri.LocalPath)) });
                return base.SendAsync(request, cancellationToken);
            }
        }

        async Task Send(string url, byte[] postData)
        {
            try
            {
                HttpResponseMessage response;
                if (postData == null)
                    response = await Client.GetAsync(url);
                else
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    response = await Client.PostAsync(url, content);
                }
                using (response)
                {
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>A GET request; SendWebRequest starts it.</summary>
    public class UnityWebRequest
    {
        Task m_Task;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        /// <summary>Seconds until the request fails as a network error; 0 for none.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        /// <summary>The connection failed or timed out.</summary>
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone => m_Task != null && m_Task.IsCompleted;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Task = Task.Run(Send);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Send()
        {
            using var cancel = new CancellationTokenSource();
            if (timeout > 0)
                cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                using var response = await WWW.Client.GetAsync(url, cancel.Token);
                responseCode = (long)response.StatusCode;
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
            }
            catch (Exception)
            {
                isNetworkError = true;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
    }

    /// <summary>Keeps the downloaded bytes.</summary>
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    /// <summary>The texture's size is read from the PNG or JPEG header; 0 when unreadable.</summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;

        public Texture2D texture => m_Texture ??= ReadSize(data ?? new byte[0]);

        static Texture2D ReadSize(byte[] b)
        {
            int width = 0, height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = BigEndian(b, 16, 4);
                height = BigEndian(b, 20, 4);
            }
            else if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                // Walks the segments to the first start-of-frame marker (C0..CF except C4, C8, CC).
                for (int i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + BigEndian(b, i + 2, 2))
                {
                    int marker = b[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = BigEndian(b, i + 5, 2);
                        width = BigEndian(b, i + 7, 2);
                        break;
                    }
                }
            }
            return new Texture2D(width, height);
        }

        static int BigEndian(byte[] b, int at, int count)
        {
            int value = 0;
            for (int k = 0; k < count; k++)
                value = value << 8 | b[at + k];
            return value;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
            => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}
