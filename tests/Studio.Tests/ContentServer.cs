using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Vallerio.SpaceMaker.Authoring;
using ScriptableObject = UnityEngine.ScriptableObject;

namespace Studio.Tests
{
    /// <summary>
    /// The content service (stubs/Server) run in this process at the address the NetworkProviderSO
    /// asset names, on a fresh data folder; stopped when the tests of the class are done.
    /// </summary>
    public sealed class ContentServer : IDisposable
    {
        public readonly string Url = ScriptableObject.CreateInstance<NetworkProviderSO>().GetBaseURL(APICategory.ResourceDomain);
        public readonly string Data = Path.Combine(Path.GetTempPath(), "studio-tests", "server-" + Guid.NewGuid().ToString("N"));
        IHostApplicationLifetime lifetime;
        Task run;

        public ContentServer()
        {
            var entry = Assembly.Load("Server").EntryPoint;
            var args = new[] { "--urls", Url, "--data", Data };
            // Another test run on this machine may hold the port for a while: try again until it is free.
            for (var deadline = DateTime.UtcNow.AddSeconds(60); ; Thread.Sleep(250))
            {
                var started = new TaskCompletionSource<bool>();
                // The host announces itself when built; take its lifetime to know when it listens and to stop it.
                using (DiagnosticListener.AllListeners.Subscribe(listener =>
                {
                    if (listener.Name == "Microsoft.Extensions.Hosting")
                        listener.Subscribe(e => OnHostEvent(e, started));
                }))
                {
                    run = Task.Factory.StartNew(() => entry.Invoke(null, new object[] { args }), TaskCreationOptions.LongRunning);
                    Task.WaitAny(started.Task, run);
                }
                if (started.Task.IsCompleted)
                    return;
                Exception error = run.Exception;
                while (error.InnerException != null)
                    error = error.InnerException;
                if (!(error is SocketException socket && socket.SocketErrorCode == SocketError.AddressAlreadyInUse) || DateTime.UtcNow > deadline)
                    throw new InvalidOperationException("The content service did not start at " + Url, error);
            }
        }

        void OnHostEvent(KeyValuePair<string, object> e, TaskCompletionSource<bool> started)
        {
            if (e.Key != "HostBuilt")
                return;
            lifetime = (IHostApplicationLifetime)((IHost)e.Value).Services.GetService(typeof(IHostApplicationLifetime));
            lifetime.ApplicationStarted.Register(() => started.TrySetResult(true));
        }

        public void Dispose()
        {
            lifetime.StopApplication();
            run.Wait();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
