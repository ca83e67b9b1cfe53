namespace PririLix.IronVnc.Core;

/// <summary>
/// Upgrades a raw TCP stream before the RFB handshake runs.
/// Required for server variants whose stream is preceded by a framing layer, such as
/// Intel AMT's TLS handshake.
/// </summary>
public interface IVncTransportUpgrader
{
    /// <summary>
    /// Whether this upgrader intercepts the given security type.
    /// </summary>
    bool CanUpgrade(VncSecurityType securityType);

    /// <summary>
    /// Returns the stream the RFB handshake then runs over; the caller keeps using the returned
    /// stream, not the inner one.
    /// </summary>
    Task<Stream> UpgradeAsync(Stream inner, VncTransportUpgradeContext context, CancellationToken cancellationToken);
}
