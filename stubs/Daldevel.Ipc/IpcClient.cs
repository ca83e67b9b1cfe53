// Stand-in for the maker's IPC library (not in the first commit): the client half of IpcServer.cs, sending
// one call (method name and arguments as a JSON line) to the server listening on a pipe of this machine.
using System.IO;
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
    }
}
