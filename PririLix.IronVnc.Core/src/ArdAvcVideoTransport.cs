using System.Net;
using System.Net.Sockets;
using Daldevel.IronVnc;
using Action = Daldevel.IronVnc.Action;

namespace PririLix.IronVnc.Core;

/// <summary>
/// Runs the ARD AVC video flow over a plain UDP socket (ARD's video is UDP, unlike the TCP control
/// connection). Every datagram is encrypted/decrypted by <see cref="ArdAvcSession"/>. A receive
/// loop decrypts each incoming datagram and submits the resulting video action through the
/// supplied callback; this class owns its own receive loop, separate from the control
/// connection, so a stalled client render or an unrelated control-protocol error never races the
/// datagram reads.
/// </summary>
internal sealed class ArdAvcVideoTransport : IDisposable
{
    private const int MaxDatagramSize = 65535;
    private readonly UdpClient _socket;
    private readonly ArdAvcSession _session;
    private readonly Func<Action, bool> _submitVideoAction;
    private readonly Action<string> _reportTransient;
    private readonly Action<string> _reportTerminal;
    private readonly Action<string>? _log;

    private readonly object _sessionLock = new();
    private readonly CancellationTokenSource _cts = new();
    private Task? _receiveTask;
    private bool _sessionDisposed;
    private long _packetsSubmitted;
    private long _packetsDropped;
    private long _packetsSkipped;
    private long _bytesReceived;
    private bool _disposed;

    public ArdAvcVideoTransport(
        string host,
        ushort port,
        byte[] sendMasterKey,
        byte[] recvMasterKey,
        Func<Action, bool> submitVideoAction,
        Action<string> reportTransient,
        Action<string> reportTerminal,
        Action<string>? log = null)
    {
        _submitVideoAction = submitVideoAction;
        _reportTransient = reportTransient;
        _reportTerminal = reportTerminal;
        _log = log;
        // Binds every local interface on the same port number the peer uses; if that port is
        // already taken, this throws before any session exists.
        _socket = new UdpClient(new IPEndPoint(IPAddress.Any, port));
        try
        {
            // Connecting a UDP socket fixes the default destination, so SendAsync needs no
            // endpoint, and the OS then delivers only datagrams from this peer.
            _socket.Connect(host, port);
            // The video flow is derived with is_client=false.
            _session = ArdAvcSession.New(isClient: false, sendMasterKey, recvMasterKey);
        }
        catch
        {
            // A throwing constructor leaves the caller nothing to dispose, so the bound socket is
            // released here.
            _socket.Dispose();
            throw;
        }
    }

    /// <summary>
    /// The loop runs on the thread pool so Start returns at once; no datagram is read before Start
    /// is called.
    /// </summary>
    public void Start() =>
        _receiveTask = Task.Run(() => this.ReceiveLoopAsync(this._cts.Token));

    public async Task SendRtcpAsync(byte[] bytes)
    {
        // UDP send is fire-and-forget: an oversized/undeliverable datagram is a per-datagram
        // condition, not a session-ending one, so it is reported and swallowed here.
        try
        {
            byte[] datagram;
            // Encryption and disposal of the native session share this lock. The encrypted buffer
            // is copied into a managed array inside it because the using block frees that buffer.
            lock (this._sessionLock)
            {
                if (this._sessionDisposed)
                    return;
                using var encrypted = this._session.EncryptRtcp(bytes);
                datagram = new byte[encrypted.GetSize()];
                encrypted.Fill(datagram);
            }

            // Sent outside the lock so a slow send never holds up decryption in the receive loop
            // or Dispose.
            await this._socket.SendAsync(datagram, this._cts.Token).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            // Cancellation is excluded by the filter above and reaches the caller instead of being
            // reported.
            this._reportTransient($"Failed to send an ARD AVC RTCP packet: {exception.Message}");
        }
    }

    private async Task ReceiveLoopAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            UdpReceiveResult result;
            try
            {
                result = await this._socket.ReceiveAsync(token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (ObjectDisposedException)
            {
                // Dispose closes the socket, so a pending receive ends here or with cancellation;
                // neither is reported as an error.
                break;
            }
            catch (SocketException exception)
            {
                if (exception.SocketErrorCode == SocketError.ConnectionReset)
                {
                    // Transient ICMP port-unreachable; the flow may still resume - keep receiving.
                    continue;
                }

                this._reportTerminal($"ARD AVC video receive failed, ending the video stream: {exception.Message}");
                break;
            }

            // Counts every datagram's bytes, including those skipped below.
            this._bytesReceived += result.Buffer.Length;
            if (result.Buffer.Length == 0 || result.Buffer.Length > MaxDatagramSize)
            {
                // A genuine UDP datagram can never exceed 65,535 bytes, so a longer buffer is
                // impossible; skip rather than feed it to the cipher.
                this._packetsSkipped++;
                // Logs the 1st, 100th, 200th and so on, so a flood of bad datagrams cannot flood
                // the log.
                if (this._packetsSkipped == 1 || this._packetsSkipped % 100 == 0)
                    this._log?.Invoke($"ARD AVC: skipped a {result.Buffer.Length}-byte datagram ({this._packetsSkipped} total).");
                continue;
            }

            if (this._packetsSubmitted == 0 && this._packetsDropped == 0 && this._packetsSkipped == 0)
                this._log?.Invoke($"ARD AVC: first datagram received ({result.Buffer.Length} bytes).");
            Action videoAction;
            try
            {
                lock (this._sessionLock)
                {
                    // After Dispose the native session must not be used; this leaves the whole
                    // receive loop, not just this datagram.
                    if (this._sessionDisposed)
                        break;
                    using var message = this._session.DecryptReceivedPacket(result.Buffer);
                    var action = message.IntoVideoAction();
                    if (action is null)
                    {
                        // Messages that carry no video action are dropped.
                        this._packetsDropped++;
                        // Inside the lock this continue releases it before the next receive.
                        continue;
                    }

                    videoAction = action;
                }
            }
            catch (Exception exception)
            {
                // Decrypt failures share this counter with messages that carry no video action, so
                // the 1st/100th cadence counts both.
                this._packetsDropped++;
                if (this._packetsDropped == 1 || this._packetsDropped % 100 == 0)
                    this._reportTransient($"Dropped ARD AVC video packet ({this._packetsDropped} total): {exception.Message}");
                continue;
            }

            // Returning false means the submit queue completed mid-shutdown; stop rather than spin
            // submitting nothing.
            if (!this._submitVideoAction(videoAction))
            {
                // The callback runs outside the session lock, so a blocking submit never holds up
                // Dispose or RTCP sends.
                this._log?.Invoke($"ARD AVC: submit queue closed after {this._packetsSubmitted} packet(s); receive loop ending.");
                return;
            }

            this._packetsSubmitted++;
            if (this._packetsSubmitted == 1 || this._packetsSubmitted % 500 == 0)
                this._log?.Invoke($"ARD AVC: {this._packetsSubmitted} video packet(s) decrypted and submitted.");
        }
    }

    public void Dispose()
    {
        if (this._disposed)
            return;
        this._disposed = true;

        // Cancel before closing the socket, so the pending receive ends through the cancellation
        // or disposed paths instead of reporting a terminal error.
        this._cts.Cancel();
        this._socket.Dispose();

        // Guard the native handle against being freed while a concurrent ReceiveLoopAsync/
        // SendRtcpAsync continuation could still be mid-call; mark before freeing so no later
        // caller of the session observes a freed handle.
        lock (this._sessionLock)
        {
            if (!this._sessionDisposed)
            {
                this._sessionDisposed = true;
                this._session.Dispose();
            }
        }

        this._log?.Invoke($"ARD AVC: video flow closed after {this._packetsSubmitted} packet(s) submitted, {this._packetsDropped} dropped, {this._packetsSkipped} skipped, {this._bytesReceived} byte(s) received.");

        // The receive loop may still be observing the token; defer disposal of the
        // CancellationTokenSource until the receive task winds down instead of waiting on it here.
        if (this._receiveTask is { } receiveTask)
            receiveTask.ContinueWith(
                static (_, state) => ((CancellationTokenSource)state!).Dispose(),
                this._cts,
                TaskScheduler.Default);
        else
            this._cts.Dispose();
    }
}
