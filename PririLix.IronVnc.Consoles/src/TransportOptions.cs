/*
 * Builds new WebSocket transport options carrying the given sub-protocol list, taking the other
 * settings from an optional source without altering it.
 */
using PririLix.Core;

namespace PririLix.IronVnc.Consoles;

internal static class TransportOptions
{
    public static WebSocketTransportOptions WithSubProtocols(WebSocketTransportOptions? source, IReadOnlyList<string> subProtocols)
    {
        // With no source, only the sub-protocols are set and every other property keeps its
        // default.
        if (source is null)
        {
            return new WebSocketTransportOptions
            {
                SubProtocols = subProtocols
            };
        }

        // Any sub-protocols already on the source are replaced, not merged, and only the
        // properties listed here carry over.
        return new WebSocketTransportOptions
        {
            SubProtocols = subProtocols,
            Headers = source.Headers,
            Proxy = source.Proxy,
            Credentials = source.Credentials,
            Cookies = source.Cookies,
            CertificateValidationCallback = source.CertificateValidationCallback,
            KeepAliveInterval = source.KeepAliveInterval,
            KeepAliveTimeout = source.KeepAliveTimeout,
            Configure = source.Configure
        };
    }
}
