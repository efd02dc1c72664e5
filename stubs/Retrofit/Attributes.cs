// Stand-in for Retrofit4Unity (REST client for Unity): route, parameter attributes, invocation and error types.
using System;
using System.Reflection;

namespace Retrofit.Methods
{
    [AttributeUsage(AttributeTargets.Method)]
    public abstract class HttpMethodAttribute : Attribute
    {
        public string Method { get; }
        public string Path { get; }

        protected HttpMethodAttribute(string method, string path)
        {
            Method = method;
            Path = path;
        }
    }

    public class GetAttribute : HttpMethodAttribute
    {
        public GetAttribute(string path) : base("GET", path) { }
    }

    public class PostAttribute : HttpMethodAttribute
    {
        public PostAttribute(string path) : base("POST", path) { }
    }

    public class PatchAttribute : HttpMethodAttribute
    {
        public PatchAttribute(string path) : base("PATCH", path) { }
    }

    // Fixed headers of a route, each written "Name: value".
    [AttributeUsage(AttributeTargets.Method)]
    public class HeadersAttribute : Attribute
    {
        public string[] Headers { get; }

        public HeadersAttribute(params string[] headers)
        {
            Headers = headers;
        }
    }
}

namespace Retrofit.Parameters
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public abstract class ParameterAttribute : Attribute
    {
        public string Name { get; }

        protected ParameterAttribute(string name)
        {
            Name = name;
        }
    }

    public class HeaderAttribute : ParameterAttribute
    {
        public HeaderAttribute(string name) : base(name) { }
    }

    public class QueryAttribute : ParameterAttribute
    {
        public QueryAttribute(string name) : base(name) { }
    }

    public class PathAttribute : ParameterAttribute
    {
        public PathAttribute(string name) : base(name) { }
    }

    public class BodyAttribute : ParameterAttribute
    {
        public BodyAttribute() : base(null) { }
    }
}

namespace Retrofit
{
    // One call of a route method: the adapter reads the method's attributes and fills ReturnValue.
    public class NetworkInvocation
    {
        public MethodInfo Method { get; }
        public object[] Arguments { get; }
        public object ReturnValue { get; set; }

        public NetworkInvocation(MethodInfo method, params object[] arguments)
        {
            Method = method;
            Arguments = arguments ?? new object[0];
        }
    }

    // A reply outside 2xx, delivered through the observable's OnError.
    public class HttpException : Exception
    {
        public int StatusCode { get; }
        public string Body { get; }

        public HttpException(int statusCode, string body) : base("HTTP " + statusCode + ": " + body)
        {
            StatusCode = statusCode;
            Body = body;
        }
    }
}
