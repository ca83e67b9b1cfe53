/*
 * Wraps the stream in an Ra2Stream for the RsaAes security type, using the cipher the connector
 * placed on the context. It does no I/O, so it returns an already completed task.
 */
using Daldevel.IronVnc;

namespace PririLix.IronVnc.Core;

public sealed class Ra2TransportUpgrader : IVncTransportUpgrader
{
    public bool CanUpgrade(VncSecurityType securityType) => securityType == VncSecurityType.RsaAes;

    public Task<Stream> UpgradeAsync(Stream inner, VncTransportUpgradeContext context, CancellationToken cancellationToken)
    {
        var cipher = context.Ra2Cipher;
        // Throw rather than return the inner stream unwrapped.
        if (cipher is null)
            throw new InvalidOperationException("RSA-AES transport upgrade was requested but no RA2 cipher was available from the connector.");

        return Task.FromResult<Stream>(new Ra2Stream(inner, cipher));
    }
}
