/*
 * Creates factories that produce WebSocket session transports, connecting either to a fixed URI or
 * to one fetched from an asynchronous provider. Both overloads merge the fixed sub-protocol list
 * into the caller's options once, when the factory is built. Each factory call then makes a new
 * transport that shares that options instance.
 */
using PririLix.Core;

namespace PririLix.IronVnc.Consoles.Vmware;

public static class WebMksTransport
{
    public static readonly IReadOnlyList<string> SubProtocols = ["binary", "vmware-vvc"];

    public static Func<ISessionTransport> CreateTransportFactory(
        Uri ticketUri,
        WebSocketTransportOptions? baseOptions = null)
    {
        ArgumentNullException.ThrowIfNull(ticketUri);
        var options = TransportOptions.WithSubProtocols(baseOptions, SubProtocols);
        return () => new WebSocketSessionTransport(ticketUri, options);
    }

    public static Func<ISessionTransport> CreateTransportFactory(
        Func<CancellationToken, ValueTask<Uri>> ticketProvider,
        WebSocketTransportOptions? baseOptions = null)
    {
        // Fails here at build time, so a null provider is never captured by the factory.
        ArgumentNullException.ThrowIfNull(ticketProvider);
        var options = TransportOptions.WithSubProtocols(baseOptions, SubProtocols);
        return () => new WebSocketSessionTransport(ticketProvider, options);
    }
}
