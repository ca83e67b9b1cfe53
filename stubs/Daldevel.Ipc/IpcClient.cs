// Stand-in for the maker's IPC library (not in the first commit): the client half of IpcServer.cs, sending
// one call (method name and arguments as a JSON line) to the server listening on a pipe of this machine, and
// reading the result back as a JSON line when the call waits for one (directly or through a typed proxy).
using System;
using System.IO;
using System.Reflection;
using System.IO.Pipes;
using System.Text.Json;

namespace Daldevel.Ipc.Client
{
    public static class NamedPipeIpcClient
    {
        /// <summary>
        /// Sends the call and returns once it is written; throws TimeoutException when no server
        /// answers on the pipe within the timeout.
        /// </summary>
        public static void Invoke(string pipeName, string method, object[] arguments, int timeoutMilliseconds = 5000)
        {
            using var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out, PipeOptions.CurrentUserOnly);
            pipe.Connect(timeoutMilliseconds);
            using var writer = new StreamWriter(pipe);
            writer.WriteLine(JsonSerializer.Serialize(new { Method = method, Arguments = arguments }));
        }

        /// <summary>
        /// Sends the call and returns the server's result; throws TimeoutException when no server
        /// answers on the pipe within the timeout, IOException when it closes without a result.
        /// </summary>
        public static object Invoke(string pipeName, string method, object[] arguments, Type resultType, int timeoutMilliseconds = 5000)
        {
            using var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.CurrentUserOnly);
            pipe.Connect(timeoutMilliseconds);
            var writer = new StreamWriter(pipe) { AutoFlush = true };
            writer.WriteLine(JsonSerializer.Serialize(new { Method = method, Arguments = arguments, Reply = true }));
            var line = new StreamReader(pipe).ReadLine() ?? throw new IOException($"The server on {pipeName} closed without a result.");
            return resultType == typeof(void) ? null : JsonSerializer.Deserialize(line, resultType);
        }

        /// <summary>A T whose calls go to the server on the pipe, each waiting for its result.</summary>
        public static T CreateProxy<T>(string pipeName) where T : class
        {
            var proxy = DispatchProxy.Create<T, NamedPipeIpcProxy>();
            ((NamedPipeIpcProxy)(object)proxy).PipeName = pipeName;
            return proxy;
        }
    }

    public class NamedPipeIpcProxy : DispatchProxy
    {
        internal string PipeName { get; set; }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
            => NamedPipeIpcClient.Invoke(PipeName, targetMethod.Name, args ?? Array.Empty<object>(), targetMethod.ReturnType);
    }
}
