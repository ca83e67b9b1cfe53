using System.Net.Sockets;

namespace PririLix.Core;

/// <summary>
/// Transport over TCP. Connects with <see cref="TcpClient"/> and hands back its
/// <see cref="NetworkStream"/>; the client is kept internally so a forced
/// <see cref="Close"/> can abort a blocking read on the same stream.
/// </summary>
public sealed class TcpSessionTransport : ISessionTransport, IDisposable
{
    private readonly string _host;
    private readonly int _port;

    private TcpClient? _client;
    private bool _disposed;

    /// <summary>Creates a transport that will connect to <paramref name="host"/>:<paramref name="port"/>
    /// when <see cref="ConnectAsync"/> is called.</summary>
    public TcpSessionTransport(string host, int port)
    {
        ArgumentException.ThrowIfNullOrEmpty(host);
        // Valid TCP ports are 1 to 65535; zero and negatives are rejected here, before any connect
        // attempt.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(port);
        ArgumentOutOfRangeException.ThrowIfGreaterThan(port, 65535);

        _host = host;
        _port = port;
    }

    public async Task<Stream> ConnectAsync(CancellationToken cancellationToken = default)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        // A transport connects once; a second call would replace the client that Close relies on.
        if (_client is not null)
        {
            throw new InvalidOperationException("This transport has already been connected.");
        }

        var client = new TcpClient();
        try
        {
            await client.ConnectAsync(_host, _port, cancellationToken).ConfigureAwait(false);
            // Disables Nagle batching so small input packets go out at once.
            client.NoDelay = true;
        }
        catch
        {
            // On a failed or cancelled connect the client is never stored, so it is disposed here;
            // _client stays null and Close remains a no-op.
            client.Dispose();
            throw;
        }

        // Stored only after a successful connect, so Close and Dispose act on a connected client.
        _client = client;
        return client.GetStream();
    }

    /// <summary>Aborts any blocked pending read. Best-effort and safe to
    /// call while another thread is blocked reading on the client's <see cref="NetworkStream"/>.</summary>
    public void Close()
    {
        // Closing the client makes a read blocked on its stream throw; exceptions are swallowed so
        // Close stays best-effort.
        try { _client?.Close(); }
        catch { }
    }

    public void Dispose()
    {
        // Repeat calls are no-ops; after this ConnectAsync throws ObjectDisposedException.
        if (_disposed) return;
        _disposed = true;

        _client?.Dispose();
        _client = null;
    }
}
