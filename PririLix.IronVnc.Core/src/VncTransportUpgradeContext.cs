/*
 * Carries what an upgrader needs: the negotiated security type, the host name used for TLS, and an
 * RA2 cipher that only this assembly can set.
 */
namespace PririLix.IronVnc.Core;

using Daldevel.IronVnc;

public sealed class VncTransportUpgradeContext
{
    public VncSecurityType SecurityType { get; }
    public string? TargetHost { get; }
    public Ra2Cipher? Ra2Cipher { get; internal set; }

    public VncTransportUpgradeContext(VncSecurityType securityType, string? targetHost)
    {
        SecurityType = securityType;
        TargetHost = targetHost;
    }
}
