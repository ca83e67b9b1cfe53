using System.Net;
using System.Net.Security;
using System.Net.WebSockets;

namespace PririLix.Core;

/// <summary>
/// Transport over WebSocket (<c>ws://</c>/<c>wss://</c>): every
/// <see cref="ISessionTransport"/> consumer reads and writes only wire bytes, so it
/// runs unchanged over either socket flavour. Connects with
/// <see cref="ClientWebSocket"/> and hands back a <see cref="WebSocketStream"/>; the
/// socket is kept internally so a forced <see cref="Close"/> can
/// abort a blocking read on the same stream.
/// </summary>
public sealed class WebSocketSessionTransport : ISessionTransport, IDisposable
{
    private readonly Func<CancellationToken, ValueTask<Uri>> _endpoint;
    private readonly WebSocketTransportOptions _options;

    private ClientWebSocket? _webSocket;
    private WebSocketStream? _stream;
    private bool _disposed;

    /// <summary>Creates a transport that connects to a fixed <paramref name="endpoint"/>.</summary>
    public WebSocketSessionTransport(Uri endpoint, WebSocketTransportOptions? options = null)
        : this(_ => ValueTask.FromResult(endpoint), options)
    {
        // Runs after the chained constructor, so a null endpoint is rejected before the transport
        // is used, though the lambda has already captured it.
        ArgumentNullException.ThrowIfNull(endpoint);
    }

    /// <summary>Creates a transport whose endpoint URI is computed when
    /// <see cref="ConnectAsync"/> is called.</summary>
    public WebSocketSessionTransport(
        Func<CancellationToken, ValueTask<Uri>> endpoint,
        WebSocketTransportOptions? options = null)
    {
        ArgumentNullException.ThrowIfNull(endpoint);
        _endpoint = endpoint;
        _options = options ?? new WebSocketTransportOptions();
    }

    /// <inheritdoc/>
    public async Task<Stream> ConnectAsync(CancellationToken cancellationToken = default)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        // One connection per transport; _webSocket being set marks it as already connected.
        if (_webSocket is not null)
        {
            throw new InvalidOperationException("This transport has already been connected.");
        }

        // The endpoint is resolved on every connect attempt, so a factory can produce a fresh URI
        // or token each time.
        var uri = await _endpoint(cancellationToken).ConfigureAwait(false);
        // Only WebSocket schemes are accepted; http/https URIs are rejected before a socket is
        // created.
        if (uri.Scheme is not ("ws" or "wss"))
        {
            throw new ArgumentException(
                $"Endpoint scheme must be ws or wss, not '{uri.Scheme}'.", nameof(uri));
        }

        var webSocket = new ClientWebSocket();
        // Options must be set before ConnectAsync, since ClientWebSocket reads them for the
        // opening handshake.
        Apply(webSocket.Options);
        try
        {
            await webSocket.ConnectAsync(uri, cancellationToken).ConfigureAwait(false);
        }
        catch
        {
            // A socket whose connect failed is disposed and not stored, so the transport stays
            // unconnected.
            webSocket.Dispose();
            throw;
        }

        _webSocket = webSocket;
        // Binary messages carry raw protocol bytes with no text framing.
        _stream = WebSocketStream.Create(webSocket, WebSocketMessageType.Binary);
        return _stream;
    }

    /// <summary>Aborts the socket so any blocked pending read returns. Best-effort and
    /// safe to call while another thread is blocked reading on the <see cref="WebSocketStream"/>
    /// returned by <see cref="ConnectAsync"/>.</summary>
    public void Close()
    {
        // Abort, unlike a close handshake, ends pending receives at once without waiting for the
        // server; exceptions are swallowed so Close stays best-effort.
        try { _webSocket?.Abort(); }
        catch { }
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;

        // The stream is dropped with the socket it wraps; disposing the socket ends it.
        _stream = null;
        _webSocket?.Dispose();
        _webSocket = null;
    }

    private void Apply(ClientWebSocketOptions target)
    {
        // Sub-protocols are offered in list order, which the server sees as preference order.
        foreach (var subProtocol in _options.SubProtocols)
        {
            target.AddSubProtocol(subProtocol);
        }
        foreach (var (header, value) in _options.Headers)
        {
            target.SetRequestHeader(header, value);
        }
        // Left unset when null so the system default proxy stays in effect.
        if (_options.Proxy is not null)
        {
            target.Proxy = _options.Proxy;
        }
        if (_options.Credentials is not null)
        {
            target.Credentials = _options.Credentials;
        }
        if (_options.Cookies is not null)
        {
            target.Cookies = _options.Cookies;
        }
        // Left unset when null so default certificate chain validation applies.
        if (_options.CertificateValidationCallback is not null)
        {
            target.RemoteCertificateValidationCallback = _options.CertificateValidationCallback;
        }
        // Always assigned; the infinite defaults turn keep-alive off rather than leaving the
        // platform default.
        target.KeepAliveInterval = _options.KeepAliveInterval;
        target.KeepAliveTimeout = _options.KeepAliveTimeout;

        // Runs last so the hook can override any typed option set above.
        _options.Configure?.Invoke(target);
    }
}

/// <summary>
/// Typed knobs for <see cref="WebSocketSessionTransport"/>, applied to its
/// <see cref="ClientWebSocketOptions"/>; <see cref="Configure"/> is the escape hatch
/// for everything else (client certificates, buffer sizes).
/// </summary>
public sealed class WebSocketTransportOptions
{
    /// <summary>Negotiated WebSocket sub-protocols, offered in order.</summary>
    public IReadOnlyList<string> SubProtocols { get; init; } = Array.Empty<string>();

    /// <summary>Extra HTTP request headers sent during the opening handshake.</summary>
    public IReadOnlyDictionary<string, string> Headers { get; init; }
        = new Dictionary<string, string>();

    /// <summary>Proxy to use for the HTTP request; <c>null</c> uses the system default.</summary>
    public IWebProxy? Proxy { get; init; }

    /// <summary>Credentials for a proxy or server authentication challenge.</summary>
    public ICredentials? Credentials { get; init; }

    /// <summary>Cookies sent with the request.</summary>
    public CookieContainer? Cookies { get; init; }

    /// <summary>TLS validation callback for <c>wss://</c>; <c>null</c> keeps the
    /// default chain validation. Returning <c>true</c> accepts the server certificate
    /// even when one of the callback's errors is set.</summary>
    public RemoteCertificateValidationCallback? CertificateValidationCallback { get; init; }

    /// <summary>Interval of WebSocket PING frames once open; the default
    /// disables keep-alive.</summary>
    public TimeSpan KeepAliveInterval { get; init; } = Timeout.InfiniteTimeSpan;

    /// <summary>Keep-alive pong timeout; <c>Timeout.InfiniteTimeSpan</c> = no time limit.</summary>
    public TimeSpan KeepAliveTimeout { get; init; } = Timeout.InfiniteTimeSpan;

    /// <summary>Hook for the remaining <see cref="ClientWebSocketOptions"/> knobs
    /// (client certificates, buffer sizes), applied after the typed options.</summary>
    public Action<ClientWebSocketOptions>? Configure { get; init; }
}
