// Stand-in for TusDotNetClient (tus 1.0.0 resumable upload client): client, operation, response and error types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace TusDotNetClient
{
    public class TusClient
    {
        private static readonly HttpClient http = new HttpClient();

        public Dictionary<string, string> AdditionalHeaders { get; } = new Dictionary<string, string>();

        // Adds the file's name as "filename" metadata unless given.
        public Task<string> CreateAsync(string url, FileInfo fileInfo, params (string key, string value)[] metadata)
        {
            if (!metadata.Any(m => m.key == "filename"))
                metadata = metadata.Concat(new[] { ("filename", fileInfo.Name) }).ToArray();
            return CreateAsync(url, fileInfo.Length, metadata);
        }

        // Returns the Location header of the created upload as the server wrote it.
        public async Task<string> CreateAsync(string url, long uploadLength, params (string key, string value)[] metadata)
        {
            var request = NewRequest(HttpMethod.Post, url);
            request.Headers.Add("Upload-Length", uploadLength.ToString(CultureInfo.InvariantCulture));
            if (metadata.Length > 0)
            {
                var pairs = metadata.Select(m => m.key + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(m.value ?? "")));
                request.Headers.TryAddWithoutValidation("Upload-Metadata", string.Join(",", pairs));
            }
            request.Content = new ByteArrayContent(new byte[0]);
            var response = await SendAsync(request, CancellationToken.None).ConfigureAwait(false);
            if (!response.Headers.TryGetValue("Location", out var location))
                throw new TusException("The tus server gave no Location for the created upload.", response);
            return location;
        }

        public TusOperation<List<TusHttpResponse>> UploadAsync(string url, FileInfo file, double chunkSize = 5.0, CancellationToken cancellationToken = default)
        {
            return new TusOperation<List<TusHttpResponse>>(async progress =>
            {
                using (var stream = file.OpenRead())
                {
                    return await UploadStream(url, stream, chunkSize, progress, cancellationToken).ConfigureAwait(false);
                }
            });
        }

        // HEAD for the server's offset, then PATCH chunks of chunkSize megabytes from there.
        private async Task<List<TusHttpResponse>> UploadStream(string url, Stream stream, double chunkSize, Action<long, long> progress, CancellationToken cancellationToken)
        {
            var responses = new List<TusHttpResponse>();
            var head = await SendAsync(NewRequest(HttpMethod.Head, url), cancellationToken).ConfigureAwait(false);
            responses.Add(head);
            if (!head.Headers.TryGetValue("Upload-Offset", out var headOffset))
                throw new TusException("The tus server gave no Upload-Offset.", head);
            long offset = long.Parse(headOffset, CultureInfo.InvariantCulture);
            long total = stream.Length;
            progress(offset, total);

            var buffer = new byte[Math.Max(1, (int)Math.Min(chunkSize * 1024 * 1024, total - offset))];
            while (offset < total)
            {
                stream.Seek(offset, SeekOrigin.Begin);
                int count = await stream.ReadAsync(buffer, 0, (int)Math.Min(buffer.Length, total - offset), cancellationToken).ConfigureAwait(false);
                var patch = NewRequest(HttpMethod.Patch, url);
                patch.Headers.Add("Upload-Offset", offset.ToString(CultureInfo.InvariantCulture));
                patch.Content = new ByteArrayContent(buffer, 0, count);
                patch.Content.Headers.ContentType = new MediaTypeHeaderValue("application/offset+octet-stream");
                var response = await SendAsync(patch, cancellationToken).ConfigureAwait(false);
                responses.Add(response);
                offset = response.Headers.TryGetValue("Upload-Offset", out var newOffset) ? long.Parse(newOffset, CultureInfo.InvariantCulture) : offset + count;
                progress(offset, total);
            }
            return responses;
        }

        private HttpRequestMessage NewRequest(HttpMethod method, string url)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Add("Tus-Resumable", "1.0.0");
            foreach (var header in AdditionalHeaders)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return request;
        }

        private static async Task<TusHttpResponse> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            using (request)
            using (var response = await http.SendAsync(request, cancellationToken).ConfigureAwait(false))
            {
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var header in response.Headers.Concat(response.Content.Headers))
                    headers[header.Key] = string.Join(",", header.Value);
                var result = new TusHttpResponse(response.StatusCode, headers, await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                if (!response.IsSuccessStatusCode)
                    throw new TusException(request.Method + " " + request.RequestUri + " failed with " + (int)response.StatusCode, result);
                return result;
            }
        }
    }

    // Runs when first awaited (or Operation is read), so handlers added to Progressed before that
    // see every report; reports go to the SynchronizationContext current at that moment (else the main thread's).
    public class TusOperation<T>
    {
        private readonly Func<Action<long, long>, Task<T>> run;
        private Task<T> operation;

        public event Action<long, long> Progressed;

        internal TusOperation(Func<Action<long, long>, Task<T>> run)
        {
            this.run = run;
        }

        public Task<T> Operation
        {
            get
            {
                if (operation == null)
                {
                    var context = SynchronizationContext.Current ?? Host.Context;
                    Action<long, long> report = (transferred, total) => context.Post(_ => Progressed?.Invoke(transferred, total), null);
                    operation = Task.Run(() => run(report));
                }
                return operation;
            }
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return Operation.GetAwaiter();
        }
    }

    public class TusHttpResponse
    {
        public HttpStatusCode StatusCode { get; }
        public IReadOnlyDictionary<string, string> Headers { get; }
        public byte[] ResponseBytes { get; }

        public TusHttpResponse(HttpStatusCode statusCode, IReadOnlyDictionary<string, string> headers, byte[] responseBytes)
        {
            StatusCode = statusCode;
            Headers = headers;
            ResponseBytes = responseBytes;
        }
    }

    public class TusException : Exception
    {
        public HttpStatusCode StatusCode { get; }
        public string ResponseContent { get; }

        public TusException(string message, TusHttpResponse response) : base(message + ": " + Encoding.UTF8.GetString(response.ResponseBytes))
        {
            StatusCode = response.StatusCode;
            ResponseContent = Encoding.UTF8.GetString(response.ResponseBytes);
        }
    }
}
