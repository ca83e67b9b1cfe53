namespace PririLix.ILo.Transport;

/// <summary>A message transport to one console channel of the iLO.</summary>
public interface IILoTransport : IAsyncDisposable
{
    Task ConnectAsync(CancellationToken cancellationToken);

    /// <summary>Sends one whole message.</summary>
    ValueTask SendAsync(ReadOnlyMemory<byte> message, CancellationToken cancellationToken);

    /// <summary>The next whole message, or null once the peer has closed the channel.</summary>
    ValueTask<byte[]?> ReceiveAsync(CancellationToken cancellationToken);
}
