/*
 * Declares gateway transport settings for an RDP client as two interfaces: a base set holding the
 * gateway host name, usage methods, credential sources and support value, and a derived set that
 * adds pre-authentication, an encrypted OTP cookie and explicit gateway credentials.
 */
namespace Core
{
    public interface IMsRdpClientTransportSettings
    {
        string GatewayHostname { get; set; }
        uint GatewayUsageMethod { get; set; }
        uint GatewayProfileUsageMethod { get; set; }
        uint GatewayCredsSource { get; set; }
        uint GatewayUserSelectedCredsSource { get; set; }
        int GatewayIsSupported { get; set; }
        uint GatewayDefaultUsageMethod { get; set; }
    }

    /// <summary>
    /// Anything implementing this also exposes every base gateway member, so one reference reaches
    /// both sets.
    /// </summary>
    public interface IMsRdpClientTransportSettings2 : IMsRdpClientTransportSettings
    {
        uint GatewayCredSharing { get; set; }
        uint GatewayPreAuthRequirement { get; set; }
        string GatewayPreAuthServerAddr { get; set; }
        string GatewaySupportUrl { get; set; }
        /// <summary>
        /// The cookie and its size are separate members, so callers set both.
        /// </summary>
        string GatewayEncryptedOtpCookie { get; set; }
        uint GatewayEncryptedOtpCookieSize { get; set; }

        string GatewayUsername { get; set; }
        string GatewayDomain { get; set; }
        string GatewayPassword { get; set; }
    }
}
