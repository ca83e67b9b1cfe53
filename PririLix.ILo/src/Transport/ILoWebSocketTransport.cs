using System.Net.WebSockets;

namespace PririLix.ILo.Transport;

/// <summary>
/// A console channel over a secure WebSocket, opened with the Redfish session key as the
/// <c>sessionKey</c> cookie; one binary WebSocket message per channel message.
/// </summary>
internal sealed class ILoWebSocketTransport : IILoTransport
{
    private readonly ClientWebSocket socket = new();
    private readonly Uri endpoint;

    public ILoWebSocketTransport(Uri endpoint, string sessionKey, ILoSessionSettings settings)
    {
        this.endpoint = endpoint;
        socket.Options.SetRequestHeader("Cookie", "sessionKey=" + sessionKey);
        socket.Options.RemoteCertificateValidationCallback = settings.CertificateValidationCallback;
        if (settings.Proxy is not null)
        {
            socket.Options.Proxy = settings.Proxy;
        }
    }

    public Task ConnectAsync(CancellationToken cancellationToken) => socket.ConnectAsync(endpoint, cancellationToken);

    public ValueTask SendAsync(ReadOnlyMemory<byte> message, CancellationToken cancellationToken)
        => socket.SendAsync(message, WebSocketMessageType.Binary, true, cancellationToken);

    public async ValueTask<byte[]?> ReceiveAsync(CancellationToken cancellationToken)
    {
        using var message = new MemoryStream();
        var buffer = new byte[16384];
        while (true)
        {
            var received = await socket.ReceiveAsync(buffer.AsMemory(), cancellationToken).ConfigureAwait(false);
            if (received.MessageType == WebSocketMessageType.Close)
            {
                return null;
            }

            message.Write(buffer, 0, received.Count);
            if (received.EndOfMessage)
            {
                return message.ToArray();
            }
        }
    }

    public ValueTask DisposeAsync()
    {
        // Abort rather than a close handshake, so a pending receive ends at once.
        socket.Abort();
        socket.Dispose();
        return ValueTask.CompletedTask;
    }
}
