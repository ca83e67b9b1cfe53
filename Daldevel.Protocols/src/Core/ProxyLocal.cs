/*
 * Runs a local command as the transport for a connection: ConnectAsync starts a child process, and
 * the connection's Stream writes to the child's standard input and reads from its standard output.
 * Whatever protocol sits on top talks through that process instead of a socket. The host and port
 * passed to either public ConnectAsync are ignored, and the command line comes from upper. A
 * background loop relays standard error to upper's log, and Close or SendEofAsync disposes the
 * ProcessStream, which kills the child.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Daldevel.Protocols.Core;

internal class ProxyLocal : Connection
{
    private readonly Upper upper;
    /// <summary>
    /// Null until ConnectAsync runs and again after Close or SendEofAsync; Connected and Stream
    /// both depend on this field.
    /// </summary>
    private ProcessStream? stream;

    public override bool Connected => stream != null;

    public override Stream Stream => stream ?? throw new InvalidOperationException("Not connected");

    public ProxyLocal(Upper upper)
    {
        this.upper = upper;
    }

    public override void Close()
    {
        stream?.Dispose();
        stream = null;
    }

    private Task ConnectAsync(CancellationToken cancellationToken)
    {
        // The command line is read from upper under setting 26; a null or empty result throws
        // before any process is started.
        string? commandLine = upper.NeedCommand(26);

        if ( string.IsNullOrEmpty(commandLine) )
        {
            throw new ArgumentException("No command provided");
        }

        if (upper.VerboseLevel > 1)
        {
            upper.LogVerbose($"Local proxy: {commandLine}");
        }

        // Control characters are filtered out first. On non-Windows the whole string goes to
        // /bin/sh -c, so the shell handles quoting and pipes; on Windows it is split into an
        // executable and arguments instead.
        stream = new ProcessStream(commandLine.FilterControlChars(), runInShell: !OperatingSystem.IsWindows());
        // Not awaited: the loop runs alongside the connection, forwarding stderr lines until the
        // child exits or the token is cancelled, and it reports its own errors through upper
        // rather than to this caller.
        stream.StandardErrorLoopAsync(upper, cancellationToken);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Host, port and family hint play no part because the local command decides where the data
    /// goes.
    /// </summary>
    public override Task ConnectAsync(string host, int port, NetworkFamilyHint hint, CancellationToken cancellationToken)
    {
        return ConnectAsync(cancellationToken);
    }

    public override Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
    {
        return ConnectAsync(cancellationToken);
    }

    public override EndPoint? GetPeerEndpoint()
    {
        return null;
    }

    public override Socket? GetSocket()
    {
        return null;
    }

    /// <summary>
    /// A process has no half-close like a socket; ending input here kills the child and drops both
    /// directions, the same as Close.
    /// </summary>
    public override Task SendEofAsync(CancellationToken cancellationToken)
    {
        stream?.Dispose();
        stream = null;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Adapts a child process to a Stream: writes and flushes go to its standard input, reads come
    /// from its standard output, and length, position and seeking are unsupported.
    /// </summary>
    private class ProcessStream : Stream
    {
        private readonly Stream input;
        private readonly Stream output;
        private readonly Process process;

        public ProcessStream(string commandLine, bool runInShell)
        {
            process = new Process();

            if (runInShell)
            {
                process.StartInfo.FileName = "/bin/sh";
                process.StartInfo.ArgumentList.Add("-c");
                process.StartInfo.ArgumentList.Add(commandLine);
            }
            else
            {
                // The first element becomes the executable and the rest are added one by one as
                // arguments; an empty list throws before the process starts.
                List<string> args = Helper.SplitCommandLine(commandLine);

                if (args.Count == 0)
                {
                    throw new ArgumentException("Invalid command line");
                }

                process.StartInfo.FileName = args[0];

                for (int i = 1; i < args.Count; i++)
                {
                    process.StartInfo.ArgumentList.Add(args[i]);
                }
            }

            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.Start();
            // The raw base streams are used so bytes pass through without the text encoding of the
            // reader and writer wrappers.
            input = process.StandardInput.BaseStream;
            output = process.StandardOutput.BaseStream;
        }

        public override bool CanRead => output.CanRead;

        public override bool CanSeek => false;

        public override bool CanWrite => input.CanWrite;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                process.Kill();
                input.Close();
                output.Close();
                process.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void Flush()
        {
            input.Flush();
        }

        public override Task FlushAsync(CancellationToken cancellationToken)
        {
            return input.FlushAsync(cancellationToken);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return output.Read(buffer, offset, count);
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return await output.ReadAsync(buffer.AsMemory(offset, count), cancellationToken);
        }

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            return await output.ReadAsync(buffer, cancellationToken);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each pass starts a stderr line read and races it against process exit; if exit wins, the
        /// loop ends and leaves the pending read behind. Cancelling the token completes exitTask as
        /// cancelled, which also ends the loop.
        /// </summary>
        public async Task StandardErrorLoopAsync(Upper upper, CancellationToken cancellationToken)
        {
            try
            {
                Task exitTask = process.WaitForExitAsync(cancellationToken);

                while ( !process.HasExited )
                {
                    ValueTask<string?> readTask = process.StandardError.ReadLineAsync(cancellationToken);
                    Task finishedTask = await Task.WhenAny(readTask.AsTask(), exitTask);

                    if ( finishedTask == exitTask )
                    {
                        break;
                    }

                    string? line = await readTask;

                    // A null line marks the end of stderr and an empty line is not logged; either
                    // way the loop rechecks HasExited.
                    if ( !string.IsNullOrEmpty(line) )
                    {
                        upper.LogMessage(line);
                    }
                }
            }
            catch ( OperationCanceledException )
            {
                // Cancellation is part of normal stream shutdown.
            }
            catch ( Exception exception )
            {
                upper.LogException(exception, caller: nameof(StandardErrorLoopAsync));
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            input.Write(buffer, offset, count);
        }

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return input.WriteAsync(buffer, offset, count, cancellationToken);
        }

        public override ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
        {
            return input.WriteAsync(buffer, cancellationToken);
        }
    }
}
