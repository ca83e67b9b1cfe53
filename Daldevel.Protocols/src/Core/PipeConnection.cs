/*
 * Connects to a named pipe on the local machine, using the host argument as the pipe name; port
 * and family hint are ignored. The connect attempt races a delay of Timeout milliseconds, and the
 * pipe field is set only on success, so Connected means a pipe is open. SendEofAsync disposes the
 * pipe rather than half-closing it, which leaves the connection closed.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    internal class PipeConnection : Connection
    {
        private NamedPipeClientStream? pipe = null;

        /// <summary>
        /// Milliseconds to wait for the pipe server; -1 waits without limit.
        /// </summary>
        public int Timeout { get; set; } = 1000;

        public override bool Connected
        {
            get
            {
                return pipe != null;
            }
        }

        public override Stream Stream
        {
            get
            {
                return pipe ?? throw new InvalidOperationException("Not connected");
            }
        }

        public override void Close()
        {
            pipe?.Dispose();
            pipe = null;
        }

        public override async Task ConnectAsync(string host, int port, NetworkFamilyHint hint, CancellationToken cancellationToken)
        {
            using var localCancel = new CancellationTokenSource();
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(localCancel.Token, cancellationToken);

            // The pipe is assigned only after connecting, so Connected stays false if the connect
            // fails or times out; the unconnected pipe is disposed in that case.
            var newPipe = new NamedPipeClientStream(
                ".", host, PipeDirection.InOut, PipeOptions.Asynchronous);

            try
            {
                var connectTask = newPipe.ConnectAsync(linked.Token);
                var delayTask = Task.Delay(this.Timeout, linked.Token);

                var readyTask = await Task.WhenAny(connectTask, delayTask);

                // Cancelling the local source stops whichever task lost the race, so no delay
                // timer or pending connect outlives this call.
                localCancel.Cancel();

                // If the caller's token is cancelled, both tasks end cancelled and the outcome
                // depends on which task WhenAny returns: the delay gives TimeoutException, while
                // the connect rethrows its cancellation at the await below.
                if (readyTask == delayTask)
                    throw new TimeoutException("Pipe connection timed out");

                await readyTask;
            }
            catch
            {
                newPipe.Dispose();
                throw;
            }

            this.pipe = newPipe;
        }

        public override Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
        {
            throw new InvalidOperationException("Endpoint connection not available on pipes");
        }

        public override EndPoint? GetPeerEndpoint()
        {
            return null;
        }

        public override Socket? GetSocket()
        {
            return null;
        }

        public override async Task SendEofAsync(CancellationToken cancellationToken)
        {
            if (pipe == null)
                return;
            await pipe.DisposeAsync();
            pipe = null;
        }
    }
}
