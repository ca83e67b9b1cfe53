/*
 * Wraps the connection in TLS for the VeNCrypt and Tls security types. It authenticates as a
 * client against the context's target host and checks the server certificate with the optional
 * callback, so the returned stream is ready only after the handshake completes.
 */
using Daldevel.IronVnc;
using System.Net.Security;
using System.Runtime.Versioning;

namespace PririLix.IronVnc.Core;

[UnsupportedOSPlatform("browser")]
public sealed class TlsTransportUpgrader : IVncTransportUpgrader
{
    /// <summary>
    /// When null, SslStream applies its default certificate validation.
    /// </summary>
    private readonly RemoteCertificateValidationCallback? _certificateValidationCallback;

    public TlsTransportUpgrader(RemoteCertificateValidationCallback? certificateValidationCallback = null)
    {
        _certificateValidationCallback = certificateValidationCallback;
    }

    public bool CanUpgrade(VncSecurityType securityType)
    {
        return securityType == VncSecurityType.VeNCrypt || securityType == VncSecurityType.Tls;
    }

    public async Task<Stream> UpgradeAsync(Stream inner, VncTransportUpgradeContext context, CancellationToken cancellationToken)
    {
        // With leaveInnerStreamOpen false, disposing the SslStream also closes the inner stream,
        // so the caller owns only the returned stream.
        var sslStream = new SslStream(inner, leaveInnerStreamOpen: false, _certificateValidationCallback);
        try
        {
            var options = new SslClientAuthenticationOptions
            {
                TargetHost = context.TargetHost,
            };
            await sslStream.AuthenticateAsClientAsync(options, cancellationToken);
        }
        catch
        {
            // A failed or cancelled handshake disposes the wrapper, and with it the inner stream,
            // before the exception is rethrown.
            await sslStream.DisposeAsync();
            throw;
        }
        return sslStream;
    }
}
