using System.Text;
using PririLix.Core;

namespace PririLix.IronVnc.Core;

/// <summary>
/// Reaches a VNC server through an UltraVNC repeater: the TCP connection goes to the repeater,
/// which greets with a 12-byte version of its own and then relays to the server named in a
/// 250-byte, NUL-padded "host:port" prelude.
/// </summary>
public sealed class UltraVncRepeaterTransport : ISessionTransport, IDisposable
{
    private const int PreludeLength = 250;

    private readonly TcpSessionTransport _repeater;
    private Stream? _stream;

    public UltraVncRepeaterTransport(string repeaterHost, int repeaterPort, string targetHost, int targetPort)
    {
        ArgumentException.ThrowIfNullOrEmpty(targetHost);
        _repeater = new TcpSessionTransport(repeaterHost, repeaterPort);
        TargetHost = targetHost;
        TargetPort = targetPort;
    }

    public string TargetHost { get; }

    public int TargetPort { get; }

    public async Task<Stream> ConnectAsync(CancellationToken cancellationToken = default)
    {
        _stream = await _repeater.ConnectAsync(cancellationToken).ConfigureAwait(false);
        return _stream;
    }

    /// <summary>
    /// Reads the repeater's greeting and names the server to relay to. Run after ConnectAsync and
    /// before the RFB handshake reads anything.
    /// </summary>
    public async Task CompletePreludeAsync(CancellationToken cancellationToken)
    {
        var stream = _stream ?? throw new InvalidOperationException("The repeater is not connected.");
        await stream.ReadExactlyAsync(new byte[12], cancellationToken).ConfigureAwait(false);
        var prelude = new byte[PreludeLength];
        Encoding.ASCII.GetBytes($"{TargetHost}:{TargetPort}", prelude);
        await stream.WriteAsync(prelude, cancellationToken).ConfigureAwait(false);
    }

    public void Close() => _repeater.Close();

    public void Dispose() => _repeater.Dispose();
}
