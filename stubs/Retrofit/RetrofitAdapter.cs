// Stand-in for Retrofit4Unity (REST client for Unity): the adapter that turns route calls into HTTP requests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Retrofit.HttpImpl;
using Retrofit.Methods;
using Retrofit.Parameters;
using UnityEngine;

namespace Retrofit
{
    public class RetrofitAdapter : MonoBehaviour
    {
        private string endpoint;
        private bool enableLog;
        private HttpClientImpl client;
        private readonly Dictionary<Type, object> bindings = new Dictionary<Type, object>();

        public class Builder
        {
            private string endpoint;
            private bool enableLog;
            private HttpClientImpl client;

            public Builder SetEndpoint(string endpoint)
            {
                this.endpoint = endpoint;
                return this;
            }

            public Builder EnableLog(bool enableLog)
            {
                this.enableLog = enableLog;
                return this;
            }

            public Builder SetClient(HttpClientImpl client)
            {
                this.client = client;
                return this;
            }

            public RetrofitAdapter Build()
            {
                var adapter = new GameObject("RetrofitAdapter").AddComponent<RetrofitAdapter>();
                adapter.endpoint = endpoint;
                adapter.enableLog = enableLog;
                adapter.client = client ?? new HttpClientImpl();
                return adapter;
            }
        }

        // Returns the bound implementation, else a runtime proxy that routes every call through Intercept.
        public T Create<T>()
        {
            if (bindings.TryGetValue(typeof(T), out var bound))
                return (T)bound;
            object proxy = DispatchProxy.Create<T, InvocationProxy>();
            ((InvocationProxy)proxy).Adapter = this;
            return (T)proxy;
        }

        public void Binding<T>(T implementation)
        {
            bindings[typeof(T)] = implementation;
        }

        public void Intercept(NetworkInvocation invocation)
        {
            var method = RouteMethod(invocation.Method);
            var returnType = method.ReturnType;
            if (!returnType.IsGenericType || returnType.GetGenericTypeDefinition() != typeof(IObservable<>))
                throw new NotSupportedException("Route " + method.Name + " must return IObservable<T>.");
            var request = BuildRequest(method, invocation.Arguments);
            if (enableLog)
                Debug.Log("[Retrofit] " + method.Name + " => " + request.Method + " " + request.Url);
            var observableType = typeof(HttpObservable<>).MakeGenericType(returnType.GetGenericArguments()[0]);
            invocation.ReturnValue = Activator.CreateInstance(observableType, client, request);
        }

        // A hand-written proxy passes its own method: the attributes sit on the interface method it implements.
        private static MethodInfo RouteMethod(MethodInfo method)
        {
            var type = method.DeclaringType;
            if (type.IsInterface)
                return method;
            foreach (var face in type.GetInterfaces())
            {
                var map = type.GetInterfaceMap(face);
                for (int i = 0; i < map.TargetMethods.Length; i++)
                {
                    if (map.TargetMethods[i].MethodHandle == method.MethodHandle)
                        return map.InterfaceMethods[i];
                }
            }
            throw new InvalidOperationException(method.Name + " implements no route interface.");
        }

        private RestRequest BuildRequest(MethodInfo method, object[] args)
        {
            var verb = method.GetCustomAttribute<HttpMethodAttribute>();
            if (verb == null)
                throw new InvalidOperationException(method.Name + " has no HTTP method attribute.");
            var request = new RestRequest { Method = new HttpMethod(verb.Method) };
            var fixedHeaders = method.GetCustomAttribute<HeadersAttribute>();
            if (fixedHeaders != null)
            {
                foreach (var header in fixedHeaders.Headers)
                {
                    int colon = header.IndexOf(':');
                    request.Headers.Add(new KeyValuePair<string, string>(header.Substring(0, colon).Trim(), header.Substring(colon + 1).Trim()));
                }
            }

            var path = verb.Path;
            var query = new List<string>();
            var parameters = method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                var value = i < args.Length ? args[i] : parameters[i].DefaultValue;
                var attribute = parameters[i].GetCustomAttribute<ParameterAttribute>();
                if (value == null || attribute == null)
                    continue;
                if (attribute is BodyAttribute)
                    request.Body = JsonConvert.SerializeObject(value);
                else if (attribute is PathAttribute)
                    path = path.Replace("{" + attribute.Name + "}", Uri.EscapeDataString(Format(value)));
                else if (attribute is QueryAttribute)
                    query.Add(Uri.EscapeDataString(attribute.Name) + "=" + Uri.EscapeDataString(Format(value)));
                else if (attribute is Retrofit.Parameters.HeaderAttribute)
                    request.Headers.Add(new KeyValuePair<string, string>(attribute.Name, Format(value)));
            }

            var url = Uri.IsWellFormedUriString(path, UriKind.Absolute) ? path : endpoint.TrimEnd('/') + "/" + path.TrimStart('/');
            if (query.Count > 0)
                url += (url.Contains("?") ? "&" : "?") + string.Join("&", query);
            request.Url = url;
            return request;
        }

        private static string Format(object value)
        {
            if (value is bool b)
                return b ? "true" : "false";
            return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }
    }

    internal class InvocationProxy : DispatchProxy
    {
        internal RetrofitAdapter Adapter;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var invocation = new NetworkInvocation(targetMethod, args);
            Adapter.Intercept(invocation);
            return invocation.ReturnValue;
        }
    }

    internal class RestRequest
    {
        public HttpMethod Method;
        public string Url;
        public string Body;
        public readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
    }

    // Cold: each subscription sends the request; the reply (JSON read into T, raw text for string)
    // is delivered on the main thread.
    internal class HttpObservable<T> : IObservable<T>
    {
        private readonly HttpClientImpl client;
        private readonly RestRequest request;

        public HttpObservable(HttpClientImpl client, RestRequest request)
        {
            this.client = client;
            this.request = request;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var context = Host.Context;
            var cancel = new CancellationTokenSource();
            client.SendAsync(request, cancel.Token).ContinueWith(task =>
            {
                Exception error = task.Exception?.GetBaseException();
                T value = default;
                if (error == null && !task.IsCanceled)
                {
                    try
                    {
                        value = typeof(T) == typeof(string) ? (T)(object)task.Result : JsonConvert.DeserializeObject<T>(task.Result);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                }
                context.Post(_ =>
                {
                    if (cancel.IsCancellationRequested)
                        return;
                    if (error != null)
                    {
                        observer.OnError(error);
                        return;
                    }
                    observer.OnNext(value);
                    observer.OnCompleted();
                }, null);
            }, TaskScheduler.Default);
            return System.Reactive.Disposables.Disposable.Create(cancel.Cancel);
        }
    }
}

namespace Retrofit.HttpImpl
{
    public class HttpClientImpl
    {
        private static readonly HttpClient http = new HttpClient();

        public bool EnableDebug { get; set; }

        // Returns the reply's text; a status outside 2xx throws HttpException with the status and body.
        internal async Task<string> SendAsync(RestRequest request, CancellationToken cancellationToken)
        {
            using (var message = new HttpRequestMessage(request.Method, request.Url))
            {
                if (request.Body != null)
                    message.Content = new StringContent(request.Body, Encoding.UTF8, "application/json");
                foreach (var header in request.Headers)
                {
                    if (message.Headers.TryAddWithoutValidation(header.Key, header.Value) || message.Content == null)
                        continue;
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                if (EnableDebug)
                    Debug.Log("[Retrofit] request " + request.Method + " " + request.Url + " " + request.Body);
                using (var response = await http.SendAsync(message, cancellationToken).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (EnableDebug)
                        Debug.Log("[Retrofit] response " + (int)response.StatusCode + " " + text);
                    if (!response.IsSuccessStatusCode)
                        throw new HttpException((int)response.StatusCode, text);
                    return text;
                }
            }
        }
    }
}
