namespace PririLix.Core;

/// <summary>
/// Transport layer below a backend: only provides a connected <see cref="Stream"/>.
/// <see cref="TcpSessionTransport"/> and <see cref="WebSocketSessionTransport"/>
/// live next to the interface.
/// </summary>
public interface ISessionTransport : IDisposable
{
    /// <summary>
    /// Connects and returns the established <see cref="Stream"/>.
    /// </summary>
    Task<Stream> ConnectAsync(CancellationToken cancellationToken = default);

    /// <summary>Best-effort, idempotent, safe to call while another thread is blocked
    /// reading from the stream previously returned by <see cref="ConnectAsync"/>: it must
    /// cause any pending read on that stream to return/throw, rather than waiting forever.
    /// Has no effect if the transport isn't connected (yet) — safe to call
    /// unconditionally.</summary>
    void Close();
}
