// Stand-in for the maker's IPC library (not in the first commit): a local named-pipe server; each connection
// carries one call as a JSON line {"Method":..., "Arguments":[...]}, run on the served object.
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Ipc.Server
{
    public sealed class NamedPipeIpcServerOptions
    {
        public NamedPipeIpcServerOptions(string pipeName, bool currentUserOnly)
        {
            PipeName = pipeName;
            CurrentUserOnly = currentUserOnly;
        }

        public string PipeName { get; }

        public bool CurrentUserOnly { get; }
    }

    public static class IpcServerFactory
    {
        /// <summary>
        /// Starts serving the methods of T on a pipe of this machine; disposing the result stops it.
        /// </summary>
        public static IDisposable CreateLocalOnly<T>(T service, NamedPipeIpcServerOptions options) where T : class
        {
            var server = new NamedPipeIpcServer<T>(service, options);
            server.Start();
            return server;
        }
    }

    internal sealed class IpcCall
    {
        public string Method { get; set; }

        public JsonElement[] Arguments { get; set; }
    }

    internal sealed class NamedPipeIpcServer<T> : IDisposable where T : class
    {
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly NamedPipeIpcServerOptions _options;
        private readonly T _service;

        public NamedPipeIpcServer(T service, NamedPipeIpcServerOptions options)
        {
            _service = service;
            _options = options;
        }

        public void Start()
        {
            Task.Run(ListenAsync);
        }

        private async Task ListenAsync()
        {
            var pipeOptions = PipeOptions.Asynchronous | (_options.CurrentUserOnly ? PipeOptions.CurrentUserOnly : PipeOptions.None);
            while (!_stop.IsCancellationRequested)
            {
                using var pipe = new NamedPipeServerStream(_options.PipeName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, pipeOptions);
                try
                {
                    await pipe.WaitForConnectionAsync(_stop.Token);
                    using var reader = new StreamReader(pipe);
                    string line = await reader.ReadLineAsync();
                    if (line != null)
                    {
                        Invoke(JsonSerializer.Deserialize<IpcCall>(line));
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception)
                {
                    // A broken or malformed call is dropped; the server keeps listening.
                }
            }
        }

        private void Invoke(IpcCall call)
        {
            var arguments = call.Arguments ?? Array.Empty<JsonElement>();
            var method = typeof(T).GetMethods().First(m => m.Name == call.Method && m.GetParameters().Length == arguments.Length);
            var values = method.GetParameters().Select((p, i) => arguments[i].Deserialize(p.ParameterType)).ToArray();
            method.Invoke(_service, values);
        }

        public void Dispose()
        {
            _stop.Cancel();
        }
    }
}
