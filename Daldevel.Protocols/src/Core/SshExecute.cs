/*
 * Runs commands over an SSH session channel in one of two modes, chosen by the constructor. In
 * exec mode, a command goes out as an exec request, and its output is collected until a read
 * returns zero bytes. In shell mode, one shell channel is kept open and reused. Each command is
 * preceded by an echo of a ready marker and followed by an echo of an end marker, and the reply is
 * trimmed to the bytes between them. ExecuteCommandAsync returns the whole output. RunCommandAsync
 * returns once the command is under way and leaves the caller to stream with
 * ReadCommandOutputAsync, AckCommandOutput and WriteAsync. Every path shares the one channel and
 * the one reply buffer, which each new command clears.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    class SshExecute
    {
        private const string endOfExecutionText = "^~^~END#RdmExecution~^~^";
        private const string readyForExecutionText = "^~^~READY#RdmExecution~^~^";
        /// <summary>
        /// Byte forms of the markers. The request forms are shell echo lines, and the reply
        /// scanners search the output for the bare marker bytes that the echo prints.
        /// </summary>
        private static readonly byte[] endOfExecution = "^~^~END#RdmExecution~^~^".GetUtf8();
        private static readonly byte[] endOfExecutionRequest = "echo ^~^~END#RdmExecution~^~^\n".GetUtf8();
        private static readonly byte[] readyForExecution = "^~^~READY#RdmExecution~^~^".GetUtf8();
        private static readonly byte[] readyForExecutionRequest = "echo ^~^~READY#RdmExecution~^~^\n".GetUtf8();

        /// <summary>
        /// Token source passed to RunCommandAsync and used by the streaming reads and writes. It is
        /// null until then and again after CloseAsync, so those calls belong after RunCommandAsync.
        /// </summary>
        private CancellationTokenSource cancel;
        /// <summary>
        /// Null means no channel is open. It is opened lazily by the next command and reset to null
        /// whenever it is closed or a read returns zero bytes.
        /// </summary>
        private Ssh.SessionChannel channel;
        private readonly bool isShell;
        private readonly string prologue;
        /// <summary>
        /// Accumulates output across reads. Callers get views of it, so its contents change with
        /// each later read, acknowledge or command.
        /// </summary>
        private readonly WorkBuffer reply = new WorkBuffer(1000);
        private readonly string shell;
        private readonly Ssh ssh;
        private readonly Upper upper;

        public SshExecute(Ssh ssh, Upper upper)
        {
            this.ssh = ssh;
            this.upper = upper;
        }

        /// <summary>
        /// A null shell starts the server's default shell; otherwise the string is run as the shell
        /// command. The prologue is written once per new channel, right after the shell starts.
        /// </summary>
        public SshExecute(Ssh ssh, Upper upper, string shell, string prologue = null)
        {
            this.ssh = ssh;
            this.upper = upper;
            this.shell = shell;
            this.prologue = prologue;
            isShell = true;
        }

        /// <summary>
        /// Closes a channel that was never closed with CloseAsync.
        /// </summary>
        ~SshExecute()
        {
            channel?.Close();
        }

        /// <summary>
        /// Drops the first ackCount bytes once the caller has consumed them from the memory
        /// returned by ReadCommandOutputAsync.
        /// </summary>
        public void AckCommandOutput(int ackCount)
        {
            reply.Delete(0, ackCount);
        }

        public async Task CloseAsync()
        {
            if (channel == null) return;
            await channel.RequestCloseAsync();
            channel = null;
            cancel = null;
        }

        /// <summary>
        /// The returned memory views the shared reply buffer and is only valid until the next
        /// command or read changes it.
        /// </summary>
        public async Task<ReadOnlyMemory<byte>> ExecuteCommandAsync(WorkBuffer command, WorkBuffer input = null)
        {
            await ExecuteCommandAsync(command, input, false, false);
            if (upper.VerboseLevel > 0)
            {
                upper.LogVerbose($"Reply is: {Encoding.UTF8.GetString(reply.Span)}");
            }
            return reply.Memory;
        }

        /// <summary>
        /// With isRun set, it returns once the command has been sent (and, in shell mode, its ready
        /// marker seen), leaving the output to ReadCommandOutputAsync.
        /// </summary>
        private async Task ExecuteCommandAsync(WorkBuffer command, WorkBuffer input, bool isStrict, bool isRun)
        {
            reply.Clear();
            bool isNewChannel = channel == null;
            if (channel == null)
            {
                channel = ssh.NewSessionChannel();
                channel.AllowExtendedData();
                await channel.RequestOpenAsync();
                // A zero result means the server refused the channel, so it is dropped before
                // throwing.
                if (await channel.GetResult(upper.Cancel.Token) == 0)
                {
                    channel.Close();
                    channel = null;
                    throw new Exception("Unable to open channel for command execution");
                }
                // A refused LANG request is only logged, because commands can still run without
                // it.
                await channel.RequestEnvAsync("LANG", "en_US.UTF-8");
                if (await channel.GetResult(upper.Cancel.Token) == 0)
                {
                    upper.LogVerbose("Unable to set language variable, unicode support may be affected");
                }
            }
            // Shell startup happens once per channel. Later commands reuse the running shell.
            if (isShell && isNewChannel)
            {
                if (shell == null)
                {
                    await channel.RequestShellAsync();
                }
                else
                {
                    await channel.RequestCommandAsync(shell);
                }
                if (await channel.GetResult(upper.Cancel.Token) == 0)
                {
                    await channel.RequestCloseAsync();
                    channel = null;
                    throw new Exception("Unable to start shell, closing channel");
                }
                if (prologue != null)
                {
                    await channel.WriteAsync(prologue.GetUtf8());
                }
            }
            if (isShell)
            {
                // Echoing the ready marker first lets everything printed before it, such as login
                // text or prologue output, be discarded.
                await channel.WriteAsync(readyForExecutionRequest);
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"Executing: {Encoding.UTF8.GetString(command.Span)}");
                }
                // This changes the caller's command buffer in place. For example, "ls" becomes
                // "ls;" followed by the end-marker echo line, so the marker prints after the
                // command finishes.
                command.AppendUtf8(";");
                command.Append(endOfExecutionRequest);
                await channel.WriteAsync(command.Memory);
                if (input != null && input.Size > 0)
                {
                    await channel.WriteAsync(input.Memory);
                }
                // Kept across reads, so bytes already checked are not scanned again.
                int i = 0;
                bool isReady = false;
                while (!isReady)
                {
                    int n = await channel.ReadAsync(reply.AvailableMemory());
                    if (n == 0)
                    {
                        channel.Close();
                        channel = null;
                        return;
                    }
                    reply.AvailableCommit(n);

                    // Only positions with at least one byte after a full marker are tested. A
                    // marker that ends a read is therefore matched after the next read.
                    while (i + readyForExecution.Length < reply.Size)
                    {
                        if (reply.AsSpan(i, readyForExecution.Length).SequenceEqual(readyForExecution))
                        {
                            // Removes the marker and the whitespace after it (its newline), so the
                            // reply starts at the command's output.
                            i = reply.ReadOnlySpan.NextNonWhite(i + readyForExecution.Length);
                            reply.Delete(0, i);
                            i = 0;
                            isReady = true;
                            break;
                        }
                        i++;
                    }
                }
                if (isRun) return;
                while (true)
                {
                    // The read that held the ready marker may already hold the end marker too.
                    i = FindEndOfExecution();
                    if (i >= 0) break;
                    int n = await channel.ReadAsync(reply.AvailableMemory());
                    if (n == 0)
                    {
                        channel.Close();
                        channel = null;
                        return;
                    }
                    reply.AvailableCommit(n);
                }
                // Cuts the reply at the marker's start, so only command output remains.
                reply.Delete(i);
                return;
            }
            // Exec mode: the command text is sent as a UTF-8 exec request on the channel.
            await channel.RequestCommandAsync(Encoding.UTF8.GetString(command.Span));
            if (await channel.GetResult(upper.Cancel.Token) == 0)
            {
                throw new Exception("Unable to execute command, closing channel");
            }
            if (input != null && input.Size > 0)
            {
                await channel.WriteAsync(input.Memory);
            }
            if (isRun) return;
            // The output is complete only when the server ends the data stream. The channel is
            // then closed and cleared.
            while (true)
            {
                int n = await channel.ReadAsync(reply.AvailableMemory());
                if (n == 0)
                {
                    await channel.RequestCloseAsync();
                    channel = null;
                    return;
                }
                reply.AvailableCommit(n);
            }
        }

        /// <summary>
        /// Scans from the end for the last 'T' or 'F' byte. The last one found decides, and a reply
        /// with neither gives false.
        /// </summary>
        public bool GetResultCharFromReply()
        {
            var span = reply.Span;
            int index = reply.Size;
            while (index > 0)
            {
                index--;
                if (span[index] == 'F') return false;
                if (span[index] == 'T') return true;
            }

            return false;
        }

        /// <summary>
        /// Matches the end marker only at the very tail of the reply, followed by CRLF or by a
        /// single CR or LF. With marker length L and a size-100 reply ending in CRLF, it tests
        /// index 100 - L - 2. It returns -1 when there is no match.
        /// </summary>
        private int FindEndOfExecution()
        {
            var i = -1;
            var size = reply.Size;
            if (size > 1 + endOfExecution.Length && reply[size - 2] == '\r' && reply[size - 1] == '\n')
            {
                i = size - endOfExecution.Length - 2;
            }
            if (i < 0 && size > endOfExecution.Length && (reply[size - 1] == '\r' || reply[size - 1] == '\n'))
            {
                i = size - endOfExecution.Length - 1;
            }
            if (i >= 0 && reply.AsSpan(i, endOfExecution.Length).SequenceEqual(endOfExecution)) return i;
            return -1;
        }

        /// <summary>
        /// With the default minCount, it always performs one read. It returns the whole
        /// unacknowledged reply, so the caller must call AckCommandOutput for the bytes it used.
        /// </summary>
        public async Task<ReadOnlyMemory<byte>> ReadCommandOutputAsync(int minCount = int.MaxValue)
        {
            if (channel == null) return ReadOnlyMemory<byte>.Empty;
            if (reply.Size < minCount)
            {
                int n = await channel.ReadAsync(reply.AvailableMemory(), cancel.Token);
                if (n == 0)
                {
                    channel.Close();
                    channel = null;
                    return ReadOnlyMemory<byte>.Empty;
                }

                reply.AvailableCommit(n);
                // In shell mode the end marker is stripped if this read ends with it, so the
                // caller never sees it.
                if (isShell)
                {
                    n = FindEndOfExecution();
                    if (n >= 0)
                    {
                        reply.Delete(n);
                    }
                }
            }

            return reply.Memory;
        }

        public async Task RunCommandAsync(WorkBuffer command, WorkBuffer input, CancellationTokenSource cancel)
        {
            this.cancel = cancel;
            await ExecuteCommandAsync(command, input, false, true);
        }

        public async Task WriteAsync(byte data)
        {
            // Wraps the single byte in a one-element array and writes it like any other data.
            await WriteAsync(new[] {data});
        }

        public async Task WriteAsync(ReadOnlyMemory<byte> data)
        {
            if (channel == null) return;
            await channel.WriteAsync(data, cancel.Token);
        }
    }
}
