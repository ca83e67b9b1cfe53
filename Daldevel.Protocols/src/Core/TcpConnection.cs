using System.Net;
using System.Net.Sockets;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Plain TCP connection with a total time limit and retries with growing delays.
/// </summary>
internal class TcpConnection : Connection
{
    private Socket? socket;
    private NetworkStream? stream;

    public override bool Connected => stream != null;

    public bool KeepAlive { get; set; }

    public override Stream Stream => stream ?? throw new InvalidOperationException("Not connected");

    public int Timeout { get; set; } = 60_000;

    public TcpConnection()
    {
    }

    public TcpConnection(Socket socket)
    {
        this.socket = socket;
        this.stream = new NetworkStream(socket);
    }

    /// <summary>
    /// The finalizer closes the socket in case the owner never calls Close.
    /// </summary>
    ~TcpConnection()
    {
        Close();
    }

    public override void Close()
    {
        stream?.Dispose();
        stream = null;

        socket?.Dispose();
        socket = null;
    }

    public override async Task ConnectAsync(string host, int port, NetworkFamilyHint hint, CancellationToken cancellationToken)
    {
        IPAddress? address = await StringExtensions.GetIPAddressAsync(host, hint);

        if ( address == null )
        {
            throw new SocketException((int)SocketError.HostNotFound);
        }

        await ConnectAsync(new IPEndPoint(address, port), cancellationToken);
    }

    public override async Task ConnectAsync(EndPoint address, CancellationToken cancellationToken)
    {
        using CancellationTokenSource localSource = new();
        using CancellationTokenSource linkedSource = CancellationTokenSource.CreateLinkedTokenSource(localSource.Token, cancellationToken);

        int pause = 1000;
        Socket? newSocket = null;

        // Set up a timeout on connection attempts.
        localSource.CancelAfter(Timeout);

        for ( ; ; )
        {
            try
            {
                newSocket = new(address.AddressFamily, SocketType.Stream, ProtocolType.IP);
                newSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, KeepAlive);

                await newSocket.ConnectAsync(address, linkedSource.Token).ConfigureAwait(false);

                this.socket = newSocket;
                this.stream = new NetworkStream(this.socket);
                // Cleared after being handed to the fields, so the finally block only disposes
                // sockets from failed attempts.
                newSocket = null;

                return;
            }
            catch ( SocketException exception ) when ( exception.SocketErrorCode == SocketError.TimedOut )
            {
                // Sometimes timing out shortly after one or more attempts has failed with "Connection refused".
                // That could be caused by the server under load requiring more time to set up, or it could be
                // caused by an intervening firewall being triggered by too aggressive connection attempts to
                // a closed port. Retrying can get around both these problems.
            }
            catch ( OperationCanceledException )
            {
                // Only cancellation from the local timer is reported as a timeout; cancellation by
                // the caller is passed on unchanged.
                if ( localSource.IsCancellationRequested )
                {
                    throw new TimeoutException("TCP connection timed out");
                }

                throw;
            }
            finally
            {
                newSocket?.Dispose();
            }

            // The delay uses the caller's token only, so the timeout is seen on the next connect
            // attempt. Delays are 1, 2, 4 and 8 seconds, then about 10 seconds with up to 1.5
            // seconds of random change either way, to spread out retries.
            await Task.Delay(pause, cancellationToken).ConfigureAwait(false);
            pause *= 2;

            if ( pause > 10_000 )
            {
                pause = 10_000 + Random.Shared.Next(-1500, 1500);
            }
        }
    }

    public override EndPoint? GetPeerEndpoint()
    {
        return socket?.RemoteEndPoint;
    }

    public override Socket? GetSocket()
    {
        return socket;
    }

    public override Task SendEofAsync(CancellationToken cancellationToken)
    {
        if ( (socket == null) || !socket.Connected )
        {
            return Task.CompletedTask;
        }

        // The Shutdown method will send a TCP FIN packet to notify the remote host that no more data will be sent.
        // But it will still allow to receive data for a while, until all timeouts are passed or remote host is not
        // replied with FIN packet.

        socket.Shutdown(SocketShutdown.Send);

        return Task.CompletedTask;
    }
}
