/*
 * Runs one SSH client session from connect to shutdown and carries all of its forwarding: local
 * and dynamic SOCKS4/SOCKS5 listeners, server-opened remote tunnels, agent requests, X11
 * connections and a monitoring command. DoSessionAsync connects and authenticates, then calls
 * OpenChannelsAsync, which reads settings from upper and starts listener loops without awaiting
 * them. Each listener takes new channels from queues on the Ssh object and passes confirmed pairs
 * to DoTunnelAsync, which moves bytes both ways. Fields pass the forwarding flags, X11 display and
 * cookies, remote tunnels and background tasks between steps. Shutdown cancels upper.Graceful
 * first and upper.Cancel 500 ms later.
 */
using Concentus.Structs;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Represents an SSH client for secure connection handling, including session management,
    /// tunneling, and X11 forwarding.
    /// </summary>
    internal partial class SshClient
    {
        /// <summary>
        /// SOCKS4 codes: the version byte a client sends first, the CONNECT command, and the
        /// granted (0x5A) and rejected (0x5B) status values written into byte 1 of the 8-byte
        /// reply.
        /// </summary>
        private const byte SOCKS4_VERSION = 0x04;
        private const int SOCKS4_CONNECT = 0x01;
        private const int SOCKS4_SUCCESS = 0x5A;
        private const int SOCKS4_FAIL = 0x5B;

        /// <summary>
        /// SOCKS5 codes for method selection, the CONNECT request, the request's address-type byte
        /// (IPv4, domain name, IPv6) and the reply status; a method reply of 0xFF tells the client
        /// that none of its offered methods was accepted.
        /// </summary>
        private const byte SOCKS5_VERSION = 0x05;
        private const int SOCKS5_METHOD_NO_AUTHENTICATION = 0x00;
        private const int SOCKS5_METHOD_USERNAME_PASSWORD = 0x02;
        private const int SOCKS5_METHOD_INVALID = 0xFF;
        private const int SOCKS5_COMMAND_CONNECT_METHOD = 0x01;
        private const int SOCKS5_ADDRESS_TYPE_IPV4 = 0x01;
        private const int SOCKS5_ADDRESS_TYPE_STRING = 0x03;
        private const int SOCKS5_ADDRESS_TYPE_IPV6 = 0x04;
        private const byte SOCKS5_SUCCESS = 0x00;
        private const byte SOCKS5_FAIL = 0x01;

        /// <summary>
        /// Capacity given to each of the two buffers that DoTunnelInLoopAsync alternates between
        /// for every tunnel.
        /// </summary>
        private const int TUNNEL_BUFFER_SIZE = 32768;

        /// <summary>
        /// Copied from configuration at the start of DoSessionAsync; the agent and X11 listener
        /// loops check them before accepting a channel the server opens.
        /// </summary>
        private bool isAgentForwarding;
        private bool isX11Forwarding;

        /// <summary>
        /// monitoringTask is set by OpenMonitoringAsync and terminalTask by OpenChannelsAsync;
        /// DisconnectAsync awaits and clears both, and DoSessionAsync waits on terminalTask when it
        /// exists.
        /// </summary>
        private Task? monitoringTask;
        private readonly ITerminalLink terminal;
        private Task? terminalTask;
        private readonly Upper upper;
        /// <summary>
        /// X11 state filled in by RequestX11Async and GetXauth and read by
        /// DoX11TunnelListenLoopAsync and DoX11CookieSwap. The server is only ever given the pseudo
        /// cookie; the real cookie, when an Xauthority entry matches, replaces it on the way to the
        /// local X server.
        /// </summary>
        private string? x11Host;
        private string? x11DisplayName;
        private int x11DisplayNumber;
        private byte[]? x11PseudoCookie;
        private byte[]? x11RealCookie;
        private int x11ScreenNumber;
        /// <summary>
        /// Set once DoSessionAsync has built the session; ExecuteAsync returns an empty string
        /// while it is still null.
        /// </summary>
        private Ssh? ssh;
        /// <summary>
        /// Reverse tunnels registered on the server by OpenChannelsAsync; DisconnectAsync walks
        /// this array to cancel each one, and it stays empty when none were configured.
        /// </summary>
        private Tunnel[] remoteTunnels = Array.Empty<Tunnel>();

        /// <summary>
        /// Initializes a new instance of <see cref="SshClient"/> using the given terminal and context.
        /// </summary>
        /// <param name="terminal">Provides access to the underlying terminal link.</param>
        /// <param name="upper">Supplies configuration and diagnostics for the client.</param>
        public SshClient(ITerminalLink terminal, Upper upper)
        {
            // Both are kept for the object's lifetime; upper is shared by every loop for settings,
            // logging and the Graceful and Cancel token sources.
            this.terminal = terminal;
            this.upper = upper;
        }

        /// <summary>
        /// Disconnects the SSH session.
        /// </summary>
        /// <param name="ssh">The SSH session to disconnect.</param>
        private async Task DisconnectAsync(Ssh ssh)
        {
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose("Disconnection in progress");
            }

            try
            {
                upper.Disconnecting();

                // Each cancel request (first argument true, where OpenChannelsAsync passes false
                // to set the forwarding up) is followed by dequeuing exactly one global reply, so
                // replies stay paired with requests in order; the reply value is not checked.
                foreach (var c in remoteTunnels)
                {
                    await ssh.RequestRemoteForwardingAsync(true, c.RemoteHost, c.RemotePort).ConfigureAwait(false);
                    await ssh.globalRequestSuccess.DequeueAsync(upper.Cancel.Token).ConfigureAwait(false);
                }

                // Graceful is cancelled before the monitoring and terminal tasks are awaited;
                // upper.Cancel itself is left to the finally block of DoSessionAsync, which
                // cancels it 500 ms later.
                upper.Graceful.Cancel();

                // Awaiting the monitoring task means its loop has already written its closing byte
                // and close request before the session is closed below.
                if (monitoringTask != null)
                {
                    await monitoringTask.ConfigureAwait(false);
                    monitoringTask = null;
                }

                if (terminalTask != null)
                {
                    await terminalTask.ConfigureAwait(false);
                    terminalTask = null;
                }
            }
            finally
            {
                // The session is closed even when a cancel request or an awaited task throws; the
                // exception still reaches DoSessionAsync, which swallows IOException around this
                // call.
                await ssh.CloseAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Waits for agent channels opened by the server, confirms each one while agent forwarding
        /// is on and starts DoAgentTunnelLoopAsync for it without awaiting, so several agent
        /// channels can be served at the same time.
        /// </summary>
        private async Task DoAgentTunnelListenLoopAsync(Ssh ssh, Upper upper)
        {
            try
            {
                // One mutex is shared by every agent channel of this listener, so KeyChain handles
                // one request at a time and each reply is written whole before the next request is
                // handled.
                AsyncMutex mutex = new AsyncMutex();

                while (!upper.Cancel.Token.IsCancellationRequested)
                {
                    var channel = await ssh.NewAgentTunnel.DequeueAsync(upper.Cancel.Token).ConfigureAwait(false);

                    // A refused channel gets an open failure and is marked closed locally without
                    // ever being confirmed.
                    if (!isAgentForwarding)
                    {
                        upper.LogMessage("No agent forwarding requested, refusing new channel");
                        await ssh.RespondOpenFailureAsync(channel.remoteId, Ssh.OpenFailReasons.ADMINISTRATIVELY_PROHIBITED).ConfigureAwait(false);
                        channel.SetAsClosed();
                        continue;
                    }

                    await ssh.RespondOpenConfirmationAsync(channel).ConfigureAwait(false);
                    DoAgentTunnelLoopAsync(ssh, channel, mutex, upper);
                }
            }
            catch (OperationCanceledException)
            {
                // Pass
            }
            catch (ObjectDisposedException)
            {
                // Pass
            }
            catch (Exception exception)
            {
                // Cancellation and disposal end the loop quietly; any other exception is logged
                // and agent forwarding stays stopped for the rest of the session.
                upper.LogMessage("Error listening for agent forwarding\r\n   " + exception.Message);
            }
            finally
            {
                if (upper.VerboseLevel > 1)
                {
                    upper.LogVerbose("Stopped listening for agent forwarding");
                }
            }
        }

        /// <summary>
        /// Serves agent messages on one channel: each is a 4-byte length followed by that many
        /// bytes, and the reply from KeyChain is written back in one write. The loop ends on
        /// cancellation, a length out of range, a null reply or any exception, which is logged.
        /// </summary>
        private static async Task DoAgentTunnelLoopAsync(Ssh ssh, Ssh.ForwardChannel channel, AsyncMutex mutex, Upper upper)
        {
            try
            {
                WorkBuffer buffer = new WorkBuffer(100);

                while (!upper.Cancel.Token.IsCancellationRequested)
                {
                    // The length prefix lands in bytes 0 to 3 of the buffer and the body is read
                    // right after it at offset 4, which is why the request handed to KeyChain
                    // below is buffer.Memory.Slice(4).
                    Memory<byte> mem = buffer.AllocMemory(0, 4);
                    await channel.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
                    var length = buffer.Span.Unpack32(0);

                    // A length above 1,000,000 or a negative one closes the channel before any
                    // body is read, so no large allocation is made from an untrusted prefix.
                    if ((length > 1000000) || (length < 0))
                    {
                        upper.LogMessage($"Agent request is too big: {length} bytes");
                        await channel.RequestCloseAsync().ConfigureAwait(false);
                        break;
                    }

                    mem = buffer.AllocMemory(4, length);
                    await channel.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);

                    WorkBuffer? reply;

                    try
                    {
                        // The lock is taken only after the full request has been read, so a slow
                        // client on one channel does not block the others; the finally block
                        // releases it on every path, including the break on a null reply.
                        await mutex.LockAsync().ConfigureAwait(false);

                        reply = await ssh.KeyChain.ReplyFromRequestAsync(buffer.Memory.Slice(4)).ConfigureAwait(false);

                        // A null reply cannot be written back, so the channel is closed and this
                        // channel's loop ends.
                        if (reply == null)
                        {
                            await channel.RequestCloseAsync().ConfigureAwait(false);
                            break;
                        }

                        await channel.WriteAsync(reply.Memory).ConfigureAwait(false);
                    }
                    finally
                    {
                        mutex.Unlock();
                    }
                }
            }
            catch (Exception ex)
            {
                upper.LogException(ex, false, nameof(DoAgentTunnelLoopAsync));
            }

            // Reached on every exit, since all exceptions are caught and logged above.
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose("Agent forwarding tunnel closed");
            }
        }

        /// <summary>
        /// Continuously reads monitoring data produced by the remote host and forwards parsed metrics to the host.
        /// </summary>
        /// <param name="channel">The SSH channel used to read monitoring output.</param>
        /// <param name="upper">The shared host context providing verbosity and logging helpers.</param>
        private static async Task DoMonitoringLoopAsync(Ssh.Channel channel, Upper upper)
        {
            // The buffer accumulates raw command output across reads. ParseData returns how many
            // leading bytes it consumed and only that prefix is deleted, so bytes it did not
            // consume stay and are parsed again together with the next read.
            WorkBuffer buffer = new WorkBuffer(1000);
            Monitoring monitoring = new Monitoring();

            try
            {
                while (true)
                {
                    // The Combined token stops this loop; a zero-length read means the remote
                    // command closed its output.
                    int l = await channel.ReadAsync(buffer.AvailableMemory(), upper.Combined.Token).ConfigureAwait(false);

                    if (l == 0)
                    {
                        break;
                    }

                    buffer.AvailableCommit(l);

                    int r = monitoring.ParseData(buffer.Span);

                    if (r != 0)
                    {
                        buffer.Delete(0, r);
                        // The host is notified only when some bytes were consumed, and the same
                        // Monitoring instance is passed on every call.
                        upper.Monitoring(monitoring);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Pass
            }
            catch (Exception exception)
            {
                // A null report tells the host that monitoring stopped on an error; plain
                // cancellation does not send it.
                upper.Monitoring(null);
                upper.LogException(exception, false, nameof(DoMonitoringLoopAsync));
            }

            // Whatever ended the loop, a single 0x03 byte (the ASCII Ctrl-C character) is written
            // to the remote command before the close is requested.
            await channel.WriteAsync(new byte[] {(byte) '\x03'}).ConfigureAwait(false);
            await channel.RequestCloseAsync().ConfigureAwait(false);

            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose("Monitoring channel closed");
            }
        }

        /// <summary>
        /// Performs the SSH session lifecycle including connection, authentication, and channel setup.
        /// </summary>
        /// <param name="sftpLink">Receives the SSH session reference required by SFTP, if available.</param>
        private async Task DoSessionAsync(SftpLink? sftpLink)
        {
            Connection? connection = null;

            try
            {
                // terminal.Init runs before anything else, and the finally block always clears the
                // terminal's server link, so the terminal ends up detached whether the session
                // ends normally or by an exception.
                terminal.Init();

                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"Starting SSH, verbose level: {upper.VerboseLevel}");
                }

                // Any nonzero value enables the feature; these flags are read later by
                // OpenChannelsAsync and by the agent and X11 listener loops.
                isX11Forwarding = upper.Value(UpperField.X11_FORWARDING) != 0;
                isAgentForwarding = upper.Value(UpperField.AGENT_FORWARDING) != 0;

                connection = Ssh.GetConnection(upper);

                string? host = upper.String(UpperField.HOST);

                if (host == null)
                {
                    throw new ArgumentException("No host provided");
                }

                // Port and address family are numeric settings cast here; the family is passed on
                // as a hint to the connect call.
                int port = (int) upper.Value(UpperField.PORT);
                NetworkFamilyHint hint = (NetworkFamilyHint) upper.Value(UpperField.ADDRESS_FAMILY);

                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"Connecting to: {host}:{port} ({hint})");
                }

                string? proxyHostAndPort = upper.String(UpperField.PROXY);

                if (proxyHostAndPort == null)
                {
                    throw new ArgumentException("No host provided");
                }

                // The transport stream is connected first; host and port are then given to the Ssh
                // object, whose ConnectAsync runs the protocol handshake over connection.Stream.
                await connection.ConnectAsync(proxyHostAndPort, port, hint, upper.Cancel.Token).ConfigureAwait(false);

                ssh = new Ssh(host, port, connection.Stream, upper, false);
                await ssh.ConnectAsync().ConfigureAwait(false);

                // StartProcessLoop comes after authentication and before SFTP receives the session
                // and channels are opened; OpenChannelsAsync then waits for each server reply with
                // GetResult.
                await ssh.AuthenticateUserAsync(SshTransport.Main, 0).ConfigureAwait(false);
                ssh.StartProcessLoop();

                // SFTP gets the session only once it is authenticated, and DoSessionAsync waits
                // for SFTP to finish disconnecting after DisconnectAsync.
                if (sftpLink != null)
                {
                    sftpLink.Set(ssh);
                }

                await OpenChannelsAsync(ssh).ConfigureAwait(false);

                upper.Connected();

                // The session ends on whichever finishes first: the shell loop when one runs, or
                // the cancellation wait when none does, raced against the process loop.
                Task processLoopTask = ssh.GetProcessLoopTask();
                Task first;

                if (terminalTask != null)
                {
                    first = await Task.WhenAny(terminalTask, processLoopTask).ConfigureAwait(false);
                }
                else
                {
                    first = await Task.WhenAny(upper.WaitCancelAsync(), processLoopTask).ConfigureAwait(false);
                }

                // Awaiting the finished task again rethrows its exception, if any, so a failed
                // process loop or shell loop reaches the outer catch and is reported through
                // SendResult.
                await first.ConfigureAwait(false);

                // IOException from the shutdown steps is swallowed, so a broken transport during
                // disconnect is not reported as a session error.
                try
                {
                    await DisconnectAsync(ssh).ConfigureAwait(false);

                    if (sftpLink != null)
                    {
                        await sftpLink.WaitDisconnection().ConfigureAwait(false);
                    }
                }
                catch (IOException)
                {
                    // Pass
                }
            }
            catch (Exception exception)
            {
                // Any failure during setup or the session is logged and passed to the host through
                // SendResult instead of leaving this method.
                upper.LogMessage("SSH session: " + exception.Message);
                upper.SendResult(exception);
            }
            finally
            {
                // Runs on every outcome: detaches the terminal, closes the transport, notifies the
                // host, then cancels Graceful at once and upper.Cancel after 500 ms, giving loops
                // that watch only Cancel half a second more.
                terminal.SetServer(null, null);

                if (connection != null)
                {
                    connection.Close();
                }

                upper.Disconnected();
                upper.Graceful.Cancel();
                upper.Cancel.CancelAfter(500);
            }
        }


        /// <summary>
        /// Listens for incoming remote connections to establish tunnels.
        /// </summary>
        /// <param name="ssh">The SSH session instance for managing the SSH protocol and channel communications.</param>
        /// <param name="tunnels">The set of tunnel configurations defining local and remote endpoints for forwarding.</param>
        /// <param name="upper">The upper-level system context object containing application state and synchronization mechanisms.</param>
        private static async Task DoRemoteTunnelListenAsync(Ssh ssh, Tunnel[] tunnels, Upper upper)
        {
            // Holds the local connection for the channel being handled; it is set back to null
            // after being handed to DoTunnelAsync so the next channel starts with a fresh one.
            TcpConnection connection = default;

            try
            {
                while (true)
                {
                    var channel = await ssh.NewRemoteTunnel.DequeueAsync(upper.Cancel.Token).ConfigureAwait(false);

                    upper.LogMessage($"New remote connection on: {channel.originatorAddress}:{channel.originatorPort}");

                    Tunnel? theTunnel = null;

                    foreach (Tunnel t in tunnels)
                    {
                        if ((t.RemoteHost == channel.connectedAddress) && (t.RemotePort == channel.connectedPort))
                        {
                            theTunnel = t;
                            break;
                        }
                    }

                    // Channels for addresses that are not configured are refused as
                    // administratively prohibited and never confirmed.
                    if (theTunnel == null)
                    {
                        await ssh.RespondOpenFailureAsync(channel.remoteId, Ssh.OpenFailReasons.ADMINISTRATIVELY_PROHIBITED).ConfigureAwait(false);
                        channel.SetAsClosed();
                        continue;
                    }

                    int status = 0;
                    object error = default;

                    // The connect outcome is recorded in status and error and handled after the
                    // try, where the open failure is sent back to the server.
                    try
                    {
                        connection = new TcpConnection();
                        await connection.ConnectAsync(theTunnel.Host, theTunnel.Port, NetworkFamilyHint.IPV_ANY, upper.Cancel.Token).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        status = 1;
                    }

                    if (status == 1)
                    {
                        Exception ex = (Exception) error;

                        upper.LogMessage($"Failed local connection to {theTunnel.Host}:{theTunnel.Port} ({ex.Message})");
                        await ssh.RespondOpenFailureAsync(channel.remoteId, Ssh.OpenFailReasons.CONNECT_FAILED).ConfigureAwait(false);
                        channel.SetAsClosed();
                        continue;
                    }

                    error = null;

                    // Confirmation is sent only after the local connection is up, so the server
                    // never holds a confirmed channel that has no local end.
                    await ssh.RespondOpenConfirmationAsync(channel).ConfigureAwait(false);
                    upper.LogMessage($"Successfully established connection {theTunnel.Host}:{theTunnel.Port} <- {theTunnel.RemoteHost}:{theTunnel.RemotePort}");

                    // Not awaited so the loop can take the next channel while this one moves data.
                    DoTunnelAsync(theTunnel, connection, channel, upper); // no await
                    theTunnel = null;
                    connection = null;
                }
            }
            catch (OperationCanceledException)
            {
                // Pass
            }
            catch (ObjectDisposedException)
            {
                // Pass
            }
            catch (Exception exception)
            {
                upper.LogMessage("Error on remote listening\r\n   " + exception.Message);
            }
            finally
            {
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose("Stopped remote listening");
                }
            }
        }

        private async Task DoResizeLoopAsync(AsyncFifo<(int Width, int Height)> queue, Ssh.SessionChannel channel, Upper upper)
        {
            try
            {
                // Sizes come from the callback that OpenChannelsAsync passes to
                // terminal.SetServer; each dequeued size is sent to the server, until the Combined
                // token is cancelled.
                while (true)
                {
                    var (width, height) = await queue.DequeueLastAsync(upper.Combined.Token).ConfigureAwait(false);
                    await channel.ResizeTerminalAsync(width, height).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                // Pass
            }
            catch (Exception ex)
            {
                upper.LogException(ex, false, nameof(DoResizeLoopAsync));
            }
        }

        private async Task DoShellLoopAsync(Ssh.Channel channel, Upper upper)
        {
            try
            {
                try
                {
                    // Channel output is fed to the terminal parser. ParseData returns how many
                    // leading bytes it used, and any rest stays in the buffer to be joined with
                    // the next read, such as a sequence split across two reads.
                    WorkBuffer buffer = new WorkBuffer(8000);

                    while (true)
                    {
                        int l = await channel.ReadAsync(buffer.AvailableMemory(), upper.Combined.Token).ConfigureAwait(false);

                        // A zero-length read means the server closed the channel's output; this
                        // task then completes, which DoSessionAsync treats as the end of the
                        // session.
                        if (l == 0)
                        {
                            break;
                        }

                        buffer.AvailableCommit(l);

                        int r = terminal.ParseData(buffer.Span);

                        if (r > 0)
                        {
                            buffer.Delete(0, r);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Pass
                }
                catch (Exception exception)
                {
                    upper.LogException(exception, false, nameof(DoShellLoopAsync));
                }
            }
            finally
            {
                // The close request is sent on every exit, including cancellation and errors
                // logged above.
                await channel.RequestCloseAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the SOCKS version byte from a newly accepted local connection and lets the
        /// matching handler finish the handshake and open the forward channel; the returned channel
        /// may be unconnected, which the caller checks.
        /// </summary>
        private static async Task<Ssh.ForwardChannel> DoSocksNegociationAsync(Ssh ssh, Connection connection, Tunnel tunnel, Upper upper)
        {
            // The listener's shared tunnel is cloned so nothing done for this connection touches
            // the object other connections use; the handlers then replace it with a new Tunnel
            // holding the requested destination.
            tunnel = tunnel.Clone();

            byte[] version = new byte[1];

            // The handlers read from the byte after this version byte.
            await connection.Stream.ReadExactlyAsync(version).ConfigureAwait(false);

            if (version[0] == SOCKS5_VERSION)
            {
                return await DoSocks5NegociationAsync(ssh, connection, tunnel, upper).ConfigureAwait(false);
            }
            else if (version[0] == SOCKS4_VERSION)
            {
                return await DoSocks4NegociationAsync(ssh, connection, tunnel, upper).ConfigureAwait(false);
            }

            // An unknown version closes the local connection before throwing;
            // DoTunnelListenLoopAsync also closes it in its finally block.
            connection.Close();
            throw new NotSupportedException($"Error, unknown SOCKS version: {version[0]}, ending dynamic negotiation on {tunnel.Host}:{tunnel.Port}");
        }

        private static async Task<Ssh.ForwardChannel> DoSocks4NegociationAsync(Ssh ssh, Connection connection, Tunnel tunnel, Upper upper)
        {
            WorkBuffer buffer = new WorkBuffer(100);

            // The seven bytes after the version are the command, the destination port in
            // big-endian order and four IPv4 bytes; port bytes 0x1F 0x90 give (31 << 8) + 144 =
            // 8080.
            Memory<byte> mem = buffer.AllocMemory(0, 7);
            await connection.Stream.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);

            byte command = buffer[0];

            if (command != SOCKS4_CONNECT)
            {
                throw new NotSupportedException( $"Error, only CONNECT supported, ending dynamic negotiation on {tunnel.Host}:{tunnel.Port}");
            }

            int remotePort = (buffer[1] << 8) + buffer[2];
            string? remoteHost = $"{buffer[3]}.{buffer[4]}.{buffer[5]}.{buffer[6]}";

            // An address of 0.0.0.x with a nonzero last byte marks a SOCKS4a request, where the
            // destination is a host name sent after the user ID instead of an IP address.
            if (remoteHost.StartsWith("0.0.0") && (buffer[6] > 0))
            {
                // Data transfered through channel after this request
                remoteHost = null;
            }

            // The user ID, ended by a 0 byte, is read and dropped; for SOCKS4a the host name after
            // it, also 0-terminated, is read next and decoded as UTF-8.
            buffer.Clear();
            await Helper.ReadUntilAsync(connection.Stream, buffer, 0, upper.Cancel.Token).ConfigureAwait(false);

            if (remoteHost == null)
            {
                buffer.Clear();
                await Helper.ReadUntilAsync(connection.Stream, buffer, 0, upper.Cancel.Token).ConfigureAwait(false);
                remoteHost = Encoding.UTF8.GetString(buffer.Span);
            }

            // The listener's Host and Port stay as the originator side of the open request, and
            // the requested destination becomes the remote side.
            tunnel = new Tunnel(tunnel.Host, tunnel.Port, remoteHost, remotePort);

            var channel = await DoTunnelForwardingAsync(ssh, connection, tunnel, upper).ConfigureAwait(false);
            // The reply keeps bytes 0 and 2 to 7 at zero with the status in byte 1; it is written
            // only after the server answered the open request, so the client learns whether the
            // destination was reached.
            byte[] reply = new byte[8];
            reply[1] = channel.IsRemoteConnected ? (byte) SOCKS4_SUCCESS : (byte) SOCKS4_FAIL;
            await connection.Stream.WriteAsync(reply, upper.Cancel.Token).ConfigureAwait(false);
            return channel;
        }

        private static async Task<Ssh.ForwardChannel> DoSocks5NegociationAsync(Ssh ssh, Connection connection, Tunnel tunnel, Upper upper)
        {
            WorkBuffer buffer = new WorkBuffer(100);
            Memory<byte> mem;

            // Method negotiation reads a count byte and then that many method bytes. Only "no
            // authentication" is accepted, so a client offering only username and password is
            // answered with 0xFF and the connection fails.
            mem = buffer.AllocMemory(0, 1);
            await connection.Stream.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);

            byte methodCount = buffer[0];

            mem = buffer.AllocMemory(0, methodCount);
            await connection.Stream.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);

            byte selectedMethod = SOCKS5_METHOD_INVALID;

            for (int i = 0; i < methodCount; i++)
            {
                if (buffer[i] == SOCKS5_METHOD_NO_AUTHENTICATION)
                {
                    selectedMethod = SOCKS5_METHOD_NO_AUTHENTICATION;
                }
            }

            // The method reply is sent before the failure check, so a refused client still gets an
            // answer before the exception ends the connection.
            buffer.Clear();
            buffer.AppendByte(SOCKS5_VERSION);
            buffer.AppendByte(selectedMethod);
            await connection.Stream.WriteAsync(buffer.Memory).ConfigureAwait(false);

            if (selectedMethod == SOCKS5_METHOD_INVALID)
            {
                throw new Exception($"Error, no suitable SOCKS5 authentication method, ending dynamic negotiation on {tunnel.Host}:{tunnel.Port}");
            }

            // The request header is version, command, a reserved byte that is not checked, and the
            // address type.
            buffer.Clear();
            mem = buffer.AllocMemory(0, 4);
            await connection.Stream.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);

            byte version = buffer[0];
            byte command = buffer[1];
            byte addressType = buffer[3];

            if (version != SOCKS5_VERSION)
            {
                throw new InvalidDataException($"Error, unexpected SOCKS version, ending dynamic negotiation on {tunnel.Host}:{tunnel.Port}");
            }

            if (command != SOCKS5_COMMAND_CONNECT_METHOD)
            {
                throw new NotSupportedException($"Error, only CONNECT supported, ending dynamic negotiation on {tunnel.Host}:{tunnel.Port}");
            }

            string remoteHost;

            // Each address form becomes a string: IPv4 as dotted decimal, IPv6 through IPAddress
            // formatting, and a domain as a length byte followed by that many UTF-8 bytes, for
            // example 0x0B then "example.com".
            switch (addressType)
            {
                case SOCKS5_ADDRESS_TYPE_IPV4:
                    buffer.Clear();
                    mem = buffer.AllocMemory(0, 4);
                    await connection.Stream.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
                    remoteHost = $"{buffer[0]}.{buffer[1]}.{buffer[2]}.{buffer[3]}";
                    break;
                case SOCKS5_ADDRESS_TYPE_IPV6:
                    buffer.Clear();
                    mem = buffer.AllocMemory(0, 16);
                    await connection.Stream.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
                    IPAddress ip = new(buffer.Span);
                    remoteHost = ip.ToString();
                    break;
                case SOCKS5_ADDRESS_TYPE_STRING:
                    buffer.Clear();
                    mem = buffer.AllocMemory(0, 1);
                    await connection.Stream.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
                    int length = buffer[0];
                    mem = buffer.AllocMemory(0, length);
                    await connection.Stream.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
                    remoteHost = Encoding.UTF8.GetString(mem.Span);
                    break;
                default:
                    throw new NotSupportedException($"Error, unsupported address type ({addressType}), ending dynamic negotiation on {tunnel.Host}:{tunnel.Port}");
            }

            // The destination port is two big-endian bytes; 0x00 0x50 gives 80.
            buffer.Clear();
            mem = buffer.AllocMemory(0, 2);
            await connection.Stream.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);
            int remotePort = (buffer[0] << 8) + buffer[1];
            tunnel = new Tunnel(tunnel.Host, tunnel.Port, remoteHost, remotePort);

            var channel = await DoTunnelForwardingAsync(ssh, connection, tunnel, upper).ConfigureAwait(false);

            // We need to send the reply now since it contains the result of the transfer
            buffer.Clear();
            buffer.AppendByte(SOCKS5_VERSION);
            buffer.AppendByte(channel.IsRemoteConnected ? SOCKS5_SUCCESS : SOCKS5_FAIL);
            buffer.AppendByte(0x00);
            // The bound address in the reply is always sent as a domain-type string holding the
            // requested destination, whatever address type the client used.
            buffer.AppendByte(SOCKS5_ADDRESS_TYPE_STRING);
            buffer.AppendByte((byte) Encoding.UTF8.GetByteCount(tunnel.RemoteHost!));
            buffer.AppendUtf8(tunnel.RemoteHost);
            buffer.AppendByte((byte)(remotePort >> 8));
            buffer.AppendByte((byte)(remotePort & 0xff));
            await connection.Stream.WriteAsync(buffer.Memory).ConfigureAwait(false);

            return channel;
        }

        /// <summary>
        /// Moves data both ways between a local connection and a confirmed channel, then requests
        /// the channel close; errors from the copying are logged, not thrown.
        /// </summary>
        private static async Task DoTunnelAsync(Tunnel tunnel, Connection connection, Ssh.ForwardChannel channel, Upper upper)
        {
            try
            {
                Socket? socket = connection.GetSocket();

                if (socket != null)
                {
                    // Nagle's algorithm is turned off for TCP sockets so small writes such as
                    // keystrokes or X11 requests go out at once; other socket types are left as
                    // they are.
                    if (socket.ProtocolType == ProtocolType.Tcp)
                    {
                        socket.NoDelay = true;
                    }
                }

                // Both directions run at the same time and the tunnel ends only after both have
                // stopped; DoTunnelOutLoopAsync handles the opposite direction to
                // DoTunnelInLoopAsync.
                Task[] tasks = [DoTunnelInLoopAsync(connection, channel, upper), DoTunnelOutLoopAsync(connection, channel, upper)];
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Pass
            }
            catch (ObjectDisposedException)
            {
                // Pass
            }
            catch (Exception exception)
            {
                upper.LogMessage($"Error on tunnel {channel}\r\n {exception.Message}");
            }

            // The close is requested after both directions end, also after an error.
            await channel.RequestCloseAsync();
            upper.LogMessage($"Closed tunnel: {channel}");
        }

        private static async Task<Ssh.ForwardChannel> DoTunnelForwardingAsync(Ssh ssh, Connection connection, Tunnel tunnel, Upper upper)
        {
            Ssh.ForwardChannel channel = ssh.NewForwardChannel();

            // The open request names the destination (RemoteHost, RemotePort) the server should
            // connect to and the local Host and Port as the originator; GetResult then waits for
            // the server's answer, where 0 means refused.
            await channel.RequestOpenAsync(tunnel.RemoteHost, tunnel.RemotePort, tunnel.Host, tunnel.Port).ConfigureAwait(false);

            if (await channel.GetResult(upper.Cancel.Token).ConfigureAwait(false) == 0)
            {
                upper.LogMessage($"Error, server unable to create tunnel {channel}");
                // On failure the caller sees IsRemoteConnected false, can still reply on the local
                // connection, and closes the channel; the local connection is closed afterwards.
                return channel;
            }

            upper.LogMessage($"Successfully established tunnel {channel}");
            return channel;
        }

        /// <summary>
        /// Copies channel data to the local connection until the channel ends, the token is
        /// cancelled or an error occurs; errors are logged and never rethrown.
        /// </summary>
        private static async Task DoTunnelInLoopAsync(Connection connection, Ssh.ForwardChannel channel, Upper upper)
        {
            // Starts as a completed task so the await in the first iteration returns at once.
            Task writeTask = Task.CompletedTask;

            try
            {
                WorkBuffer readBuffer = new WorkBuffer(TUNNEL_BUFFER_SIZE);
                WorkBuffer writeBuffer = new WorkBuffer(TUNNEL_BUFFER_SIZE);

                // Two buffers alternate: while one is written to the local stream, the next chunk
                // is read from the channel into the other. Waiting for the previous write before
                // swapping means a buffer is never refilled while its write is still running.
                while (true)
                {
                    try
                    {
                        // After a swap, readBuffer is the buffer whose write was already awaited,
                        // so clearing it cannot disturb a pending write.
                        readBuffer.Clear();

                        int length = await channel.ReadAsync(readBuffer.AvailableMemory(), upper.Cancel.Token).ConfigureAwait(false);

                        // The end of the channel is passed on as end-of-file to the local side, so
                        // the local program sees its input end while the other direction can keep
                        // sending.
                        if (length == 0)
                        {
                            // Client signaled that they want to end
                            await connection.SendEofAsync().ConfigureAwait(false);
                            break;
                        }

                        readBuffer.AvailableCommit(length);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }
                    catch (Exception exception)
                    {
                        upper.LogMessage($"Error, reading from remote end: {channel}\r\n   {exception.Message}");
                        break;
                    }

                    try
                    {
                        await writeTask.ConfigureAwait(false);

                        // Swap buffers so that we can read while we write
                        var swap = writeBuffer;
                        writeBuffer = readBuffer;
                        readBuffer = swap;

                        // The write is started but not awaited here; its result, including a
                        // failure, surfaces at the await at the start of the next iteration or in
                        // the finally block.
                        writeTask = connection.Stream.WriteAsync(writeBuffer.Memory, upper.Cancel.Token).AsTask();
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }
                    catch (Exception exception)
                    {
                        upper.LogMessage($"Error, writing to local end: {channel}\r\n   {exception.Message}");
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                upper.LogMessage($"Error, downstream: {channel}\r\n   {exception.Message}");
            }
            finally
            {
                // The last write is awaited before returning so the final chunk is not abandoned;
                // its errors are ignored because the loop is ending anyway.
                try
                {
                    await writeTask.ConfigureAwait(false);
                }
                catch
                {
                    // Pass
                }
            }
        }

        private static async Task DoTunnelListenLoopAsync(Ssh ssh, IPEndPoint endpoint, Tunnel tunnel, Upper upper)
        {
            string listenName = $"{endpoint.Address}:{endpoint.Port}TND";

            if (tunnel.RemoteHost != null)
            {
                listenName = $"{endpoint.Address}:{endpoint.Port}|{tunnel.RemoteHost}:{tunnel.RemotePort}F";
            }

            try
            {
                // One listener per resolved endpoint; OpenChannelsAsync starts separate loops for
                // the IPv4 and IPv6 addresses of the same host.
                TcpListener listener = new TcpListener(endpoint, upper);

                while (!upper.Cancel.Token.IsCancellationRequested)
                {
                    Connection accepted = await listener.AcceptConnectionAsync().ConfigureAwait(false);

                    // Each accepted connection is handled on its own task so a slow SOCKS
                    // handshake or a long-lived tunnel does not stop further connections from
                    // being accepted.
                    _ = Task.Run(async () =>
                    {
                        Connection connection = accepted;
                        string peer = connection.GetPeerEndpoint()?.ToString() ?? "?";

                        if (upper.VerboseLevel > 1)
                        {
                            upper.LogVerbose($"Accepted connection on: {listenName} from {peer}");
                        }

                        try
                        {
                            Ssh.ForwardChannel channel;

                            // A tunnel without RemoteHost is dynamic and takes its destination
                            // from the SOCKS request; otherwise the fixed destination is opened
                            // directly.
                            if (tunnel.RemoteHost == null)
                            {
                                channel = await DoSocksNegociationAsync(ssh, connection, tunnel, upper).ConfigureAwait(false);
                            }
                            else
                            {
                                channel = await DoTunnelForwardingAsync(ssh, connection, tunnel, upper).ConfigureAwait(false);
                            }

                            // A channel the server refused is only marked closed locally; data is
                            // moved only for a connected channel.
                            if (channel.IsRemoteConnected)
                            {
                                await DoTunnelAsync(tunnel, connection, channel, upper).ConfigureAwait(false);
                            }
                            else
                            {
                                channel.SetAsClosed();
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Pass
                        }
                        catch (Exception exception)
                        {
                            // Errors for a single connection are logged only above verbose level
                            // 1, so a failing client does not flood the normal log.
                            if (upper.VerboseLevel > 1)
                            {
                                upper.LogMessage($"Error, abandonned tunnel: {listenName} from {peer}\r\n   {exception.Message}");
                            }
                        }
                        finally
                        {
                            // The local connection is closed on every outcome, after DoTunnelAsync
                            // has returned for a working tunnel.
                            connection?.Close();
                        }
                    });
                }
            }
            catch (OperationCanceledException)
            {
                // Pass
            }
            catch (ObjectDisposedException)
            {
                // Pass
            }
            catch (Exception exception)
            {
                upper.LogMessage($"Error listening on {listenName}\r\n   " + exception.Message);
            }
            finally
            {
                if (upper.VerboseLevel > 1)
                {
                    upper.LogVerbose($"Stopped listening on {listenName}");
                }
            }
        }

        /// <summary>
        /// Reads the X11 connection setup from the channel, checks the pseudo cookie and replaces it
        /// with the real cookie before forwarding the setup to the local X server.
        /// </summary>
        private async Task<CompletionCode> DoX11CookieSwap(Ssh.ForwardChannel channel, Connection connection, Upper upper)
        {
            WorkBuffer buffer = new WorkBuffer(100);
            // The first 12 bytes of an X11 connection setup hold the byte-order byte at offset 0
            // and the lengths of the authorization protocol name and data at offsets 6 and 8.
            Memory<byte> mem = buffer.AllocMemory(0, 12);
            await channel.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);

            byte endian = mem.Span[0];
            int protocolLength = ReadX11UInt16(mem.Span.Slice(6), endian);
            int cookieLength = ReadX11UInt16(mem.Span.Slice(8), endian);
            // Both fields are padded to a multiple of 4. With "MIT-MAGIC-COOKIE-1" (18 bytes) and
            // a 16-byte cookie: protocolSize = (18 + 3) & ~3 = 20, cookieSize = 16, totalLength =
            // 12 + 20 + 16 = 48.
            int protocolSize = (protocolLength + 3) & ~3;
            int cookieSize = (cookieLength + 3) & ~3;
            int totalLength = 12 + protocolSize + cookieSize;

            mem = buffer.AllocMemory(12, totalLength - 12);
            await channel.ReadExactlyAsync(mem, upper.Cancel.Token).ConfigureAwait(false);

            string protocol = Encoding.UTF8.GetString(buffer.AsSpan(12, protocolLength));

            if (protocol != "MIT-MAGIC-COOKIE-1")
            {
                upper.LogMessage($"Unsupported X authorization protocol: {protocol}, aborting connection");
                return CompletionCode.FAIL_NOT_IMPLEMENTED;
            }

            // The cookie field, taken at its padded size, must equal the pseudo cookie byte for
            // byte; a 16-byte cookie has no padding, so it is compared as sent.
            if (!x11PseudoCookie.AsSpan().SequenceEqual(buffer.AsSpan(12 + protocolSize, cookieSize)))
            {
                upper.LogMessage("Received an unknown MIT magic cookie, aborting connection");
                return CompletionCode.FAIL_PERMISSION_DENIED;
            }

            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose("Received a matching MIT magic cookie");
            }

            // ParseXauth gives the pseudo cookie the real cookie's length, so the real cookie
            // overwrites it in place and the lengths in the header stay correct; the whole setup
            // packet then goes to the local X server and DoTunnelAsync copies the rest unchanged.
            x11RealCookie.AsSpan().CopyTo(buffer.AsSpan(12 + protocolSize, cookieSize));
            await connection.Stream.WriteAsync(buffer.Memory).ConfigureAwait(false);

            return CompletionCode.SUCCESS;
        }

        /// <summary>
        /// Serves X11 channels opened by the server: each is paired with a new connection to the
        /// local X server built from the display settings, confirmed, cookie-swapped when a real
        /// cookie is known and handed to DoTunnelAsync without awaiting.
        /// </summary>
        private async Task DoX11TunnelListenLoopAsync(Ssh ssh, Upper upper)
        {
            try
            {
                while (!upper.Cancel.Token.IsCancellationRequested)
                {
                    Ssh.ForwardChannel channel = await ssh.NewX11Tunnel.DequeueAsync(upper.Cancel.Token).ConfigureAwait(false);

                    if (!isX11Forwarding)
                    {
                        this.upper.LogMessage("No X11 forwarding requested, refusing new X11 channel");
                        await ssh.RespondOpenFailureAsync(channel.remoteId, Ssh.OpenFailReasons.ADMINISTRATIVELY_PROHIBITED).ConfigureAwait(false);
                        continue;
                    }

                    TcpConnection connection = new TcpConnection();
                    bool isOpenConfirmed = false;

                    try
                    {
                        // The display name decides how the local X server is reached. On Linux,
                        // names starting with ":" or "unix:" become the socket path
                        // /tmp/.X11-unix/XN, so ":1" maps to /tmp/.X11-unix/X1.
                        string xdisplayName = x11DisplayName ?? string.Empty;

                        if (OperatingSystem.IsLinux())
                        {
                            if (xdisplayName.StartsWith(':') || xdisplayName.StartsWith("unix:"))
                            {
                                xdisplayName = "/tmp/.X11-unix/X" + x11DisplayNumber.ToString();
                            }
                        }
                        else
                        {
                            // Outside Linux a "unix:" name cannot be mapped, so the channel is
                            // refused as a failed connect before any local connection is tried.
                            if (xdisplayName.StartsWith("unix:"))
                            {
                                upper.LogMessage($"X display name format supported only on Linux: {xdisplayName}");
                                await ssh.RespondOpenFailureAsync(channel.remoteId, Ssh.OpenFailReasons.CONNECT_FAILED).ConfigureAwait(false);
                                continue;
                            }
                        }

                        // A name starting with '/' is used as a Unix domain socket path; on
                        // Windows such a name gets an open failure instead.
                        if (xdisplayName.StartsWith('/'))
                        {
                            if (OperatingSystem.IsWindows())
                            {
                                upper.LogMessage($"X display name format not supported on Windows: {xdisplayName}");
                                await ssh.RespondOpenFailureAsync(channel.remoteId, Ssh.OpenFailReasons.CONNECT_FAILED).ConfigureAwait(false);
                                continue;
                            }

                            if (upper.VerboseLevel > 1)
                            {
                                upper.LogVerbose($"Connecting to X server: {xdisplayName}");
                            }

                            UnixDomainSocketEndPoint endpoint = new(xdisplayName);
                            await connection.ConnectAsync(endpoint, upper.Cancel.Token).ConfigureAwait(false);
                        }
                        else
                        {
                            int port = 6000 + x11DisplayNumber;

                            if (upper.VerboseLevel > 1)
                            {
                                upper.LogVerbose($"Connecting to X server: {x11Host}:{port}");
                            }

                            await connection.ConnectAsync(x11Host ?? "127.0.0.1", port, NetworkFamilyHint.PREFER_IPV4, upper.Cancel.Token).ConfigureAwait(false);
                        }

                        // The server gets its confirmation only after the local X server
                        // connection exists; isOpenConfirmed then tells the catch block whether to
                        // close the channel or send an open failure.
                        await ssh.RespondOpenConfirmationAsync(channel).ConfigureAwait(false);
                        isOpenConfirmed = true;

                        // Without a real cookie, because no Xauthority entry matched or none was
                        // read, no swap happens and the setup packet passes through unchanged.
                        if (x11RealCookie != null)
                        {
                            CompletionCode result = await DoX11CookieSwap(channel, connection, upper).ConfigureAwait(false);

                            if (result != CompletionCode.SUCCESS)
                            {
                                upper.LogMessage("X11 cookie swap failed, closing X11 forwwarding");
                                connection.Close();
                                await channel.RequestCloseAsync().ConfigureAwait(false);
                                continue;
                            }
                        }

                        if (upper.VerboseLevel > 0)
                        {
                            upper.LogVerbose("Successfully established connection to X server");
                        }

                        // This Tunnel only labels log lines, with the display number in the port
                        // slot and the server-reported originator as the remote side.
                        _ = DoTunnelAsync(new Tunnel("X server", x11DisplayNumber, channel.originatorAddress ?? string.Empty, channel.originatorPort), connection, channel, upper);
                    }
                    catch (Exception exception)
                    {
                        // A failure at any step closes the local connection and answers the server
                        // according to isOpenConfirmed; the loop then waits for the next channel.
                        upper.LogMessage($"Failed local connection to X server ({exception.Message})");
                        connection.Close();

                        if (isOpenConfirmed)
                        {
                            await channel.RequestCloseAsync().ConfigureAwait(false);
                        }
                        else
                        {
                            await ssh.RespondOpenFailureAsync(channel.remoteId, Ssh.OpenFailReasons.CONNECT_FAILED).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Pass
            }
            catch (ObjectDisposedException)
            {
                // Pass
            }
            catch (Exception exception)
            {
                upper.LogMessage("Error listening for X forwarding\r\n   " + exception.Message);
            }
            finally
            {
                if (upper.VerboseLevel > 1)
                {
                    upper.LogVerbose("Stopped listening for X forwarding");
                }
            }
        }

        /// <summary>
        /// Executes the given command asynchronously on the SSH server.
        /// </summary>
        /// <param name="command">The command string to be executed on the remote SSH server.</param>
        /// <param name="input">Optional input text passed to the remote command.</param>
        /// <param name="isSensitive">True if response should not be logged</param>
        /// <returns>A task representing the asynchronous operation, containing the output of the executed command on the server.</returns>
        public async Task<string> ExecuteAsync(string command, string? input, bool isSensitive)
        {
            if (ssh == null)
            {
                return string.Empty;
            }

            // The command runs through a new SshExecute on the existing session and its raw output
            // is decoded as UTF-8; only the command and input held by the TransferCommand are
            // passed on.
            TransferCommand s = new(command, input, isSensitive);
            SshExecute execute = new(ssh, upper);
            var output = await execute.ExecuteCommandAsync(s.command, s.input);

            return Encoding.UTF8.GetString(output.Span);
        }

        /// <summary>
        /// Extracts the host and port from the colon-delimited string representation.
        /// </summary>
        private static (string, int) GetHostAndPort(string text)
        {
            // The last colon splits host from port, so the host part may itself hold colons:
            // "[::1]:22" gives ("[::1]", 22) and "localhost:8080" gives ("localhost", 8080). Text
            // without a colon or with a non-numeric port throws.
            int index = text.LastIndexOf(':');

            string host = text.Substring(0, index);
            int port = int.Parse(text.Substring(index + 1));

            return (host, port);
        }

        /// <summary>
        /// Populates the pseudo cookie from the Xauthority file or generates a random pseudo cookie.
        /// Raises an exception when the X authorization cannot be read.
        /// </summary>
        private void GetXauth()
        {
            // A configured path takes precedence over the XAUTHORITY environment variable. When
            // neither gives a path, a random 16-byte pseudo cookie is made and no real cookie is
            // set, so X11 setup packets later pass through without a swap.
            string? path = upper.String(UpperField.XAUTHORITY);

            if (string.IsNullOrEmpty(path))
            {
                path = Environment.GetEnvironmentVariable("XAUTHORITY");
            }

            if (!string.IsNullOrEmpty(path))
            {
                if (upper.VerboseLevel > 1)
                {
                    upper.LogVerbose("Using X authority file: " + path);
                }

                // Read and parse errors propagate to RequestX11Async, which then cancels X11
                // forwarding.
                byte[] data = File.ReadAllBytes(path);
                ParseXauth(data);
            }
            else
            {
                x11PseudoCookie = new byte[16];
                RandomNumberGenerator.Fill(x11PseudoCookie);
            }
        }

        /// <summary>
        /// Sends LANG derived from the configured language, or a fixed default, on the shell
        /// channel; OpenChannelsAsync calls it only when the environment list does not set LANG
        /// itself.
        /// </summary>
        private async Task LangSetupAsync(Ssh ssh, Ssh.SessionChannel channel)
        {
            string? lang = upper.String(UpperField.LANGUAGE);

            if (lang == null)
            {
                if (upper.VerboseLevel > 1)
                {
                    upper.LogVerbose("System language not found, using default");
                }

                lang = "en_us.UTF-8";
            }
            else
            {
                // Only the part before the first dot is kept, hyphens become underscores and
                // ".UTF-8" is appended: "de-DE" and "de-DE.ISO-8859-1" both become "de_DE.UTF-8".
                lang = lang.Split('.')[0].Replace('-', '_') + ".UTF-8";
            }

            await channel.RequestEnvAsync("LANG", lang).ConfigureAwait(false);

            // A refused variable is only logged at verbose level and the session carries on.
            if (await channel.GetResult(upper.Cancel.Token).ConfigureAwait(false) == 0)
            {
                upper.LogVerbose("The server did not accept the environment variable");
            }
        }

        /// <summary>
        /// Starts every forwarding listener and then the session channels after authentication; all
        /// loops started here run without being awaited, except the shell loop, which is kept in
        /// terminalTask.
        /// </summary>
        private async Task OpenChannelsAsync(Ssh ssh)
        {
            // Tunnel settings are lines split on '\n', each a type letter F, D or R followed by
            // two tab-separated host:port fields, for example "Flocalhost:8080\tdb:5432". Both
            // fields are parsed before the letter is checked, so every line, including D lines,
            // needs two; any other letter throws and ends the session setup.
            string? tunnels = upper.String(UpperField.TUNNELS);

            if (tunnels != null)
            {
                List<Tunnel> reverseTunnels = new();
                string[] parts = tunnels.Split('\n', StringSplitOptions.RemoveEmptyEntries);

                foreach (string part in parts)
                {
                    var ch = part[0];
                    string[] ends = part[1..].Split('\t', StringSplitOptions.RemoveEmptyEntries);
                    var (host, port) = GetHostAndPort(ends[0]);
                    var (remoteHost, remotePort) = GetHostAndPort(ends[1]);

                    switch (ch)
                    {
                        // A forward tunnel listens on each address the local host name resolves
                        // to, one IPv4 and one IPv6 at most, and forwards to the remote host and
                        // port; a name resolving to neither is only logged.
                        case 'F':
                        {
                            var (ip4, ip6) = await host.GetIPAddressPairAsync().ConfigureAwait(false);

                            if ((ip4 == null) && (ip6 == null))
                            {
                                upper.LogMessage($"Unable to resolve address for tunnel: {host}:{port}|{remoteHost}:{remotePort}");
                            }
                            else
                            {
                                if (ip4 != null)
                                {
                                    IPEndPoint endpoint4 = new(ip4, port);
                                    Tunnel tunnel4 = new(host, port, remoteHost, remotePort);
                                    _ = DoTunnelListenLoopAsync(ssh, endpoint4, tunnel4, upper);
                                }

                                if (ip6 != null)
                                {
                                    IPEndPoint endpoint6 = new(ip6, port);
                                    Tunnel tunnel6 = new(host, port, remoteHost, remotePort);
                                    _ = DoTunnelListenLoopAsync(ssh, endpoint6, tunnel6, upper);
                                }
                            }

                            break;
                        }
                        // A dynamic tunnel is built without a remote end, which
                        // DoTunnelListenLoopAsync treats as a request to run SOCKS negotiation;
                        // the line's second field is not used.
                        case 'D':
                        {
                            var (ip4, ip6) = await host.GetIPAddressPairAsync().ConfigureAwait(false);

                            if ((ip4 == null) && (ip6 == null))
                            {
                                upper.LogMessage($"Unable to resolve address for tunnel: {host}:{port}D");
                            }
                            else
                            {
                                if (ip4 != null)
                                {
                                    IPEndPoint endpoint4 = new(ip4, port);
                                    Tunnel tunnel4 = new(host, port);
                                    _ = DoTunnelListenLoopAsync(ssh, endpoint4, tunnel4, upper);
                                }

                                if (ip6 != null)
                                {
                                    IPEndPoint endpoint6 = new(ip6, port);
                                    Tunnel tunnel6 = new(host, port);
                                    _ = DoTunnelListenLoopAsync(ssh, endpoint6, tunnel6, upper);
                                }
                            }

                            break;
                        }
                        // Remote tunnels are only collected here and registered on the server
                        // after all lines are read.
                        case 'R':
                        {
                            Tunnel tunnel = new(host, port, remoteHost, remotePort);
                            reverseTunnels.Add(tunnel);
                            break;
                        }
                        default:
                            throw new Exception("bad tunnel string");
                    }
                }

                // Each remote forwarding request waits for its global reply before the next is
                // sent so replies match requests; a refused one is logged but still kept in
                // remoteTunnels, and DisconnectAsync also sends a cancel for it.
                if (reverseTunnels.Count > 0)
                {
                    foreach (Tunnel t in reverseTunnels)
                    {
                        await ssh.RequestRemoteForwardingAsync(false, t.RemoteHost, t.RemotePort).ConfigureAwait(false);

                        if (await ssh.globalRequestSuccess.DequeueAsync(upper.Cancel.Token).ConfigureAwait(false) == 0)
                        {
                            upper.LogMessage($"Unable to listen remotely on: {t.RemoteHost}:{t.RemotePort}");
                        }
                        else
                        {
                            upper.LogMessage($"Listening remotely on: {t.RemoteHost}:{t.RemotePort}");
                        }
                    }

                    remoteTunnels = reverseTunnels.ToArray();
                    // One listener serves all remote tunnels, matching each incoming channel to
                    // its entry.
                    _ = DoRemoteTunnelListenAsync(ssh, remoteTunnels, upper);
                }
            }

            bool openMonitoring = false;
            bool openSession = false;
            bool openX11Forwarding = false;
            bool doLangSetup = false;

            if (upper.Value(UpperField.MONITORING) != 0)
            {
                openMonitoring = true;
            }

            // A session channel is opened only when REQUEST_TTY is zero, and X11 forwarding and
            // LANG setup depend on it; LANG setup is also skipped when the environment list
            // already sets LANG, detected by "LANG\t".
            if (upper.Value(UpperField.REQUEST_TTY) == 0)
            {
                openSession = true;
            }

            if (openSession && isX11Forwarding)
            {
                openX11Forwarding = true;
            }

            if (openSession && (upper.Value(UpperField.LANGUAGE_REQUEST) == 0))
            {
                doLangSetup = true;
            }

            string? env = upper.String(UpperField.ENVIRONMENT);

            if ((env != null) && env.Contains("LANG\t"))
            {
                doLangSetup = false;
            }

            if (openSession)
            {
                // Requests on the session channel go in this order: open, agent forwarding, pseudo
                // terminal, LANG, other variables, X11, then shell or command.
                Ssh.SessionChannel channel = ssh.NewSessionChannel();

                await channel.RequestOpenAsync().ConfigureAwait(false);

                var result = await channel.GetResult(upper.Cancel.Token).ConfigureAwait(false);

                if (result == 0)
                {
                    throw new Exception("Error opening channel");
                }

                // If the connection is established, the pseudo terminal needs to be opened. The terminal_size (w,h)
                // parameters are used by a full-screen command such as emacs or nvim. Termios can be set with the
                // terminal_modes Terminal Modes, but is not needed in most case because the server will use sensible default.

                if (isAgentForwarding)
                {
                    // The agent listener starts right after the request so channels the server
                    // opens for the agent are served.
                    await channel.RequestAgentForwardingAsync().ConfigureAwait(false);
                    _ = DoAgentTunnelListenLoopAsync(ssh, upper);
                }

                // The terminal type defaults to "xterm", the initial size comes from the terminal,
                // and Ssh.ttyModes supplies the terminal modes.
                string term = upper.String(UpperField.CONFIGURED_TERM) ?? "xterm";
                CellCount terminalSize = terminal.InitialSize;
                await channel.RequestTerminalAsync(term, terminalSize.W, terminalSize.H, Ssh.ttyModes).ConfigureAwait(false);
                result = await channel.GetResult(upper.Cancel.Token).ConfigureAwait(false);

                if (result == 0)
                {
                    throw new Exception("Error opening channel");
                }

                if (doLangSetup)
                {
                    await LangSetupAsync(ssh, channel).ConfigureAwait(false);
                }

                if (env != null)
                {
                    await SendEnvAsync(env, ssh, channel).ConfigureAwait(false);
                }

                if (openX11Forwarding)
                {
                    await RequestX11Async(channel).ConfigureAwait(false);
                    _ = DoX11TunnelListenLoopAsync(ssh, upper);
                }

                // An empty or missing command starts the login shell; otherwise the command runs
                // instead of the shell, with an error message that matches the request.
                string? shellCommand = upper.String(UpperField.SHELL_COMMAND);
                string errorMessage;

                if (string.IsNullOrEmpty(shellCommand))
                {
                    await channel.RequestShellAsync().ConfigureAwait(false);
                    errorMessage = "Shell request failed";
                }
                else
                {
                    await channel.RequestCommandAsync(shellCommand).ConfigureAwait(false);
                    errorMessage = "Command execution request failed";
                }

                result = await channel.GetResult(upper.Cancel.Token).ConfigureAwait(false);

                if (result == 0)
                {
                    throw new Exception(errorMessage);
                }

                // Resize events from the terminal are queued through this callback and forwarded
                // by DoResizeLoopAsync; DoSessionAsync clears the callback again with
                // SetServer(null, null).
                var resizeQueue = new AsyncFifo<(int Width, int Height)>();

                terminal.SetServer(channel, (w, h) =>
                {
                    resizeQueue.Enqueue((w, h));
                });

                ssh.StartPingLoop(channel);

                // Only a terminal that parses output gets the shell and resize loops; otherwise
                // terminalTask stays null and DoSessionAsync waits for cancellation instead of for
                // the shell.
                if (terminal.IsParser)
                {
                    _ = DoResizeLoopAsync(resizeQueue, channel, upper);
                    terminalTask = DoShellLoopAsync(channel, upper);
                }
            }
            else
            {
                // Without a session channel the ping loop still runs, with no channel given.
                ssh.StartPingLoop(null);
            }

            // Monitoring is opened last, on its own session channel, whether or not a shell
            // channel exists.
            if (openMonitoring)
            {
                await OpenMonitoringAsync(ssh).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Opens and prepares an SSH channel for monitoring purposes.
        /// </summary>
        /// <param name="ssh">The active SSH session used to open the monitoring channel.</param>
        private async Task OpenMonitoringAsync(Ssh ssh)
        {
            if (upper.VerboseLevel > 1)
            {
                upper.LogVerbose("Opening monitoring channel");
            }

            Ssh.SessionChannel channel = ssh.NewSessionChannel();

            await channel.RequestOpenAsync().ConfigureAwait(false);

            if (await channel.GetResult(upper.Cancel.Token).ConfigureAwait(false) == 0)
            {
                upper.LogMessage("Unable to open channel for monitoring");
                return;
            }

            // A delay below 1 is raised to 1, so a configured 0 or negative value becomes 1 before
            // Monitoring.GetCommand builds the remote command.
            int delay = (int)upper.Value(UpperField.MONITORING_DELAY);

            if (delay < 1)
            {
                delay = 1;
            }

            string command = Monitoring.GetCommand(delay);

            await channel.RequestCommandAsync(command).ConfigureAwait(false);
            var result = await channel.GetResult(upper.Cancel.Token).ConfigureAwait(false);

            if (result == 0)
            {
                // When the command is refused the channel is closed and monitoringTask stays null,
                // so DisconnectAsync has nothing to await; a refused open returns the same way.
                upper.LogMessage("Unable to execute command, closing channel");
                await channel.RequestCloseAsync().ConfigureAwait(false);
                return;
            }

            // The loop runs in the background until DisconnectAsync cancels Graceful and awaits
            // it.
            monitoringTask = DoMonitoringLoopAsync(channel, upper);
        }

        /// <summary>
        /// Parses an Xauthority buffer and stores the MIT cookie for the current display.
        /// </summary>
        /// <param name="data">The raw Xauthority file contents to parse.</param>
        private void ParseXauth(byte[] data)
        {
            // Entries follow one another: a 2-byte family, then host, display number, auth type
            // and auth data, each a 2-byte big-endian length followed by that many bytes. A
            // truncated entry throws InvalidDataException.
            int i = 0;

            // When no entry matches, the loop ends at the end of the data and both cookies keep
            // their earlier values, null on the first call, so RequestX11Async then skips the X11
            // request.
            while (i < data.Length)
            {
                // Entry family
                GetUInt16Xauth(data, ref i);

                // Entry host
                string entryHost = Encoding.UTF8.GetString(GetBytesXauth(data, ref i));

                // The display field is converted with GetNumeric and compared to x11DisplayNumber,
                // which RequestX11Async sets before GetXauth runs.
                var entryDisplayNumber = GetBytesXauth(data, ref i);

                // Entry type
                string entryType = Encoding.UTF8.GetString(GetBytesXauth(data, ref i));

                // Entry value
                var entryValue = GetBytesXauth(data, ref i);

                int displayNumber = (int) entryDisplayNumber.GetNumeric();

                // The first entry with the same display number and the MIT-MAGIC-COOKIE-1 type is
                // used, whatever its host.
                if ((x11DisplayNumber == displayNumber) && (entryType == "MIT-MAGIC-COOKIE-1"))
                {
                    if (upper.VerboseLevel > 1)
                    {
                        upper.LogVerbose($"Using local MIT magic cookie for display: {entryHost}:{displayNumber}");
                    }

                    // The real cookie is copied out because GetBytesXauth returns a span over the
                    // file data; the pseudo cookie gets the same length so the later swap keeps
                    // the setup packet's lengths valid.
                    x11RealCookie = entryValue.ToArray();
                    x11PseudoCookie = new byte[entryValue.Length];
                    RandomNumberGenerator.Fill(x11PseudoCookie);
                    return ;
                }
            }
        }

        /// <summary>
        /// Requests X11 forwarding for the provided SSH channel based on the configured display name.
        /// </summary>
        /// <param name="channel">The SSH channel that will carry the X11 forwarding request.</param>
        private async Task RequestX11Async(Ssh.SessionChannel channel)
        {
            // The display name comes from configuration, then from the DISPLAY variable, then the
            // fixed ":0".
            x11DisplayName = upper.String(UpperField.X_DISPLAY_NAME);

            if (string.IsNullOrEmpty(x11DisplayName))
            {
                string? display = Environment.GetEnvironmentVariable("DISPLAY");

                if (!string.IsNullOrEmpty(display))
                {
                    if (upper.VerboseLevel > 1)
                    {
                        upper.LogVerbose("Using X display name from DISPLAY variable");
                    }

                    x11DisplayName = display;
                }
                else
                {
                    if (upper.VerboseLevel > 1)
                    {
                        upper.LogVerbose("Using default X display name");
                    }

                    x11DisplayName = ":0";
                }
            }

            if (string.IsNullOrEmpty(x11DisplayName))
            {
                upper.LogMessage("Empty X display name, cancelling X forwarding");
                return;
            }

            // The name must contain ":<digits>", optionally preceded by a host and followed by
            // ".<screen>". "localhost:10.0" gives host "localhost", display 10, screen 0; ":0"
            // gives an empty host, replaced by "localhost". A bare socket path lacks ":<digits>",
            // so it does not match and forwarding is cancelled.
            var regex = Regex.Match(x11DisplayName, @"^(:?(?<hostname>[^:]+))?(:(?<displaynumber>\d+))(\.(?<screennumber>\d+))?$");

            if (!regex.Success)
            {
                upper.LogMessage($"Malformed X display name: {x11DisplayName}, cancelling X forwarding");
                return;
            }

            string hostname = regex.Groups["hostname"].Value;
            string displaynumber = regex.Groups["displaynumber"].Value;
            string screennumber = regex.Groups["screennumber"].Value;

            x11Host = string.IsNullOrEmpty(hostname) ? "localhost" : hostname;
            x11DisplayNumber = string.IsNullOrEmpty(displaynumber) ? 0 : int.Parse(displaynumber);
            x11ScreenNumber = string.IsNullOrEmpty(screennumber) ? 0 : int.Parse(screennumber);

            // X authorization

            try
            {
                // x11DisplayNumber must be set before this call because ParseXauth matches entries
                // against it. Any failure clears the pseudo cookie, which makes the check below
                // skip the request.
                GetXauth();
            }
            catch (Exception exception)
            {
                upper.LogMessage($"Unable to get X authorization data, cancelling X forwarding ({exception.Message})");
                x11PseudoCookie = null;
            }

            if (x11PseudoCookie == null)
            {
                return;
            }

            // The server receives only the pseudo cookie, as hex text; remote X clients present it
            // and DoX11CookieSwap exchanges it for the real cookie locally.
            string authorizationData = Convert.ToHexString(x11PseudoCookie);

            await channel.RequestX11Async("MIT-MAGIC-COOKIE-1", authorizationData, x11ScreenNumber).ConfigureAwait(false);

            // A refused request is only logged; OpenChannelsAsync starts the X11 listener after
            // this method whatever its outcome.
            if (await channel.GetResult(upper.Cancel.Token).ConfigureAwait(false) == 0)
            {
                upper.LogMessage("X11 forwarding request failed");
            }
        }

        private async Task SendEnvAsync(string env, Ssh ssh, Ssh.SessionChannel channel)
        {
            // Variables are lines of name, tab and value; lines without a tab are skipped and text
            // after a second tab is ignored. A value made of a single carriage return, as in
            // "EDITOR\t\r", means the local value of that variable is sent, and the variable is
            // skipped when it is not set locally.
            string[] variables = env.Split('\n', StringSplitOptions.RemoveEmptyEntries);

            foreach (string variable in variables)
            {
                string[] parts = variable.Split('\t');

                if (parts.Length >= 2)
                {
                    string name = parts[0];

                    if (name != null)
                    {
                        string value = parts[1];

                        if (value == "\r")
                        {
                            string? local = Environment.GetEnvironmentVariable(name);

                            if (local == null)
                            {
                                if (upper.VerboseLevel > 1)
                                {
                                    upper.LogVerbose($"Environment variable not sent because not present on this system: {name}");
                                }

                                continue;
                            }

                            value = local;
                        }

                        await channel.RequestEnvAsync(name, value).ConfigureAwait(false);

                        // A refused variable is logged at verbose level and the remaining ones are
                        // still sent.
                        if (await channel.GetResult(upper.Cancel.Token).ConfigureAwait(false) == 0)
                        {
                            upper.LogVerbose("The server did not accept the environment variable");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the SSH connection forcefully after a short delay.
        /// </summary>
        public void Abort()
        {
            // Same as Disconnect: only signals the token sources, Graceful at once and Cancel
            // after 500 ms, and returns without waiting for the session to end.
            upper.Graceful.Cancel();
            upper.Cancel.CancelAfter(500);
        }

        /// <summary>
        /// Establishes an SSH connection asynchronously on a separate task.
        /// </summary>
        /// <param name="sftpLink">Receives the SSH session reference required by SFTP.</param>
        public void Connect(SftpLink sftpLink)
        {
            // DoSessionAsync runs on the thread pool and Connect returns at once; progress and
            // errors reach the host through upper (Connected, SendResult, Disconnected), not
            // through this call.
            _ = Task.Run((Action)async delegate
            {
                await DoSessionAsync(sftpLink);
            });
        }

        /// <summary>
        /// Disconnects the SSH session forcefully after a short delay.
        /// </summary>
        public void Disconnect()
        {
            upper.Graceful.Cancel();
            upper.Cancel.CancelAfter(500);
        }

        /// <summary>
        /// Sending a break is not supported; does nothing.
        /// </summary>
        public void SendBreak()
        {
        }

        /// <summary>
        /// Sending a signal is not supported; does nothing.
        /// </summary>
        /// <param name="signal">Signal.</param>
        public void SendSignal(int signal)
        {
        }

        /// <summary>
        /// Reads a 16-bit value from an X11 setup packet using the byte order given by the client.
        /// </summary>
        internal static ushort ReadX11UInt16(Span<byte> data, byte endian)
        {
            // 'B' marks big-endian; any other byte is read as little-endian. Bytes 0x00 0x12 give
            // 18 with 'B' and 4608 (0x1200) otherwise.
            if (endian == (byte) 'B')
            {
                return (ushort)((data[0] << 8) | data[1]);
            }

            return (ushort)((data[1] << 8) | data[0]);
        }

        private static int GetUInt16Xauth(byte[] data, ref int i)
        {
            // Reads two bytes big-endian and moves i past them, so 0x01 0x00 gives 256; fewer than
            // two bytes left throws, which is how ParseXauth detects a truncated file.
            if (data.Length - i < 2)
            {
                throw new InvalidDataException();
            }

            int value = data[i++] << 8;
            return value + data[i++];
        }

        private static Span<byte> GetBytesXauth(byte[] data, ref int i)
        {
            // The length prefix is read first, then the range is checked against the end of the
            // array; the returned span points into data without copying, so callers that keep the
            // bytes must copy them.
            int length = GetUInt16Xauth(data, ref i);
            int start = i;

            if (i + length > data.Length)
            {
                throw new InvalidDataException();
            }

            i += length;
            return new Span<byte>(data, start, length);
        }

        #region Internal objects
        /// <summary>
        /// Host and Port are the local end and RemoteHost and RemotePort the far end; a null
        /// RemoteHost marks a dynamic SOCKS tunnel. Properties are set only by the constructor, so
        /// the shallow copy made by Clone shares nothing that can change.
        /// </summary>
        private class Tunnel
        {
            /// <summary>
            /// Hostname or IP adress of the local end.
            /// </summary>
            public string? Host { get; private set; }

            /// <summary>
            /// Port number of the local end.
            /// </summary>
            public int Port { get; private set; }

            /// <summary>
            /// Hostname or IP adress of the remote end.
            /// </summary>
            public string? RemoteHost { get; private set; }

            /// <summary>
            /// Port number of the remote end.
            /// </summary>
            public int RemotePort { get; private set; }

            /// <summary>
            /// Initializes a tunnel with the given local and optional remote endpoints.
            /// </summary>
            /// <param name="host">Local destination host.</param>
            /// <param name="port">Local destination port.</param>
            /// <param name="remoteHost">Remote destination host.</param>
            /// <param name="remotePort">Remote destination port.</param>
            public Tunnel(string? host, int port, string? remoteHost = null, int remotePort = 0)
            {
                Host = host;
                Port = port;
                RemoteHost = remoteHost;
                RemotePort = remotePort;
            }

            /// <summary>
            /// Creates a shallow copy of the current tunnel instance.
            /// </summary>
            /// <returns>A new tunnel object with copied properties.</returns>
            public Tunnel Clone()
            {
                return (Tunnel) MemberwiseClone();
            }
        }
        #endregion
    }
}
