// Stand-in for UnityEngine.Networking (Unity web requests): UnityWebRequest sent with HttpClient (a file path read from disk); it finishes on the main thread, in a frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }

        public Uri uri
        {
            get => new Uri(url);
            set => url = value.AbsoluteUri;
        }

        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders[name] = value;
        }

        // The exchange runs on the thread pool; its outcome is applied (isDone, result, completed) by a callback
        // posted to the main thread's context, which the frame loop pumps.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Calling this a second time starts another exchange here, while Unity throws
            // InvalidOperationException once a request has been sent.
            var operation = new UnityWebRequestAsyncOperation(this);
            var context = Host.Context;
            Exchange().ContinueWith(t => context.Post(_ =>
            {
                var (code, body, failure) = t.Result;
                responseCode = code;
                if (failure != null)
                {
                    result = Result.ConnectionError;
                    error = failure;
                }
                else
                {
                    downloadHandler?.ReceiveData(body);
                    result = code >= 400 ? Result.ProtocolError : Result.Success;
                    error = code >= 400 ? "HTTP/1.1 " + code + " " + ReasonPhrase(code) : null;
                }
                isDone = true;
                operation.SetDone();
            }, null), TaskScheduler.Default);
            return operation;
        }

        async Task<(long, byte[], string)> Exchange()
        {
            try
            {
                // A path that Uri takes as a file (a local path, as on the Windows player) is read from disk.
                if (Uri.TryCreate(url, UriKind.Absolute, out var file) && file.IsFile)
                    return (200, await System.IO.File.ReadAllBytesAsync(file.LocalPath).ConfigureAwait(false), null);
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    foreach (var header in requestHeaders)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using (var response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        return ((long)response.StatusCode, body, null);
                    }
                }
            }
            catch (Exception e)
            {
                return (0, null, "Cannot connect to destination host (" + e.Message + ")");
            }
        }

        static string ReasonPhrase(long code)
        {
            return new HttpResponseMessage((System.Net.HttpStatusCode)code).ReasonPhrase;
        }

        public void Dispose()
        {
            downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] received;

        public byte[] data => received;

        // Decoded as UTF-8, without a leading byte-order mark.
        public string text
        {
            get
            {
                if (received == null)
                {
                    return null;
                }
                var s = Encoding.UTF8.GetString(received);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        internal virtual void ReceiveData(byte[] body)
        {
            received = body;
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
