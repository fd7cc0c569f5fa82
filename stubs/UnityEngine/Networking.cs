// Stand-in for UnityEngine.Networking (UnityWebRequest and its handlers). Requests go only to
// in-process handlers registered per host; nothing ever reaches the real network.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        /// <summary>Releases the request's handlers, as the engine frees their native memory.</summary>
        public void Dispose() { uploadHandler = null; downloadHandler = null; }

        /// <summary>
        /// Not part of Unity's API. It maps a host name, lowercased, to the in-process handler that
        /// answers its requests. Adding a host again replaces its handler. A request to a host
        /// never added fails in Send with responseCode 0 and error set.
        /// </summary>
        public static void AddHost(string host, HttpMessageHandler handler) { Routing.hosts[host.ToLowerInvariant()] = handler; }
        public static void ClearHosts() { Routing.hosts.Clear(); }

        /// <summary>Runs the request at once; the returned operation is already done.</summary>
        public AsyncOperation Send()
        {
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.data);
            foreach (KeyValuePair<string, string> h in headers)
            {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            try
            {
                HttpResponseMessage response = Routing.Send(request);
                responseCode = (long)response.StatusCode;
                byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (downloadHandler != null) downloadHandler.data = body;
            }
            catch (HttpRequestException e)
            {
                responseCode = 0;
                error = e.Message;
            }
            isDone = true;
            return new AsyncOperation { isDone = true };
        }
    }

    /// <summary>Sends requests to the handler registered for their host; other hosts are unreachable.</summary>
    internal static class Routing
    {
        internal static readonly Dictionary<string, HttpMessageHandler> hosts = new Dictionary<string, HttpMessageHandler>();
        static readonly HttpClient client = new HttpClient(new Router());

        /// <summary>Sends synchronously; throws HttpRequestException "Cannot resolve destination host" for an unregistered host.</summary>
        internal static HttpResponseMessage Send(HttpRequestMessage request)
        {
            return client.SendAsync(request).GetAwaiter().GetResult();
        }

        class Router : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (!hosts.TryGetValue(request.RequestUri.Host.ToLowerInvariant(), out HttpMessageHandler handler))
                    throw new HttpRequestException("Cannot resolve destination host");
                return new HttpMessageInvoker(handler, false).SendAsync(request, cancellationToken);
            }
        }
    }
}
