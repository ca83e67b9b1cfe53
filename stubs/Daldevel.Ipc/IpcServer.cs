// Stand-in for the maker's IPC library (not in the first commit): a local named-pipe server; each connection
// carries one call as a JSON line {"Method":..., "Arguments":[...]}, run on the served object, whose result is written back as a JSON line when the call asks for it.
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

        /// <summary>The client waits for the method's result, written back as one JSON line.</summary>
        public bool Reply { get; set; }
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
            NamedPipeServerStream NewPipe() => new NamedPipeServerStream(_options.PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, pipeOptions);
            var pipe = NewPipe();
            while (!_stop.IsCancellationRequested)
            {
                try
                {
                    await pipe.WaitForConnectionAsync(_stop.Token);
                }
                catch (OperationCanceledException)
                {
                    pipe.Dispose();
                    return;
                }
                catch (Exception)
                {
                    // A broken connection is dropped; the server keeps listening.
                    pipe.Dispose();
                    pipe = NewPipe();
                    continue;
                }
                // The next instance listens before this one closes, so a client arriving meanwhile
                // finds the pipe.
                var connected = pipe;
                pipe = NewPipe();
                _ = Task.Run(() => ServeAsync(connected));
            }
            pipe.Dispose();
        }

        private async Task ServeAsync(NamedPipeServerStream pipe)
        {
            using (pipe)
            {
                try
                {
                    using var reader = new StreamReader(pipe);
                    string line = await reader.ReadLineAsync();
                    if (line != null)
                    {
                        var call = JsonSerializer.Deserialize<IpcCall>(line);
                        var result = Invoke(call);
                        if (call.Reply)
                        {
                            using var writer = new StreamWriter(pipe);
                            await writer.WriteLineAsync(JsonSerializer.Serialize(result));
                        }
                    }
                }
                catch (Exception)
                {
                    // A broken or malformed call is dropped; the server keeps listening.
                }
            }
        }

        private object Invoke(IpcCall call)
        {
            var arguments = call.Arguments ?? Array.Empty<JsonElement>();
            var method = typeof(T).GetMethods().First(m => m.Name == call.Method && m.GetParameters().Length == arguments.Length);
            var values = method.GetParameters().Select((p, i) => arguments[i].Deserialize(p.ParameterType)).ToArray();
            return method.Invoke(_service, values);
        }

        public void Dispose()
        {
            _stop.Cancel();
        }
    }
}
