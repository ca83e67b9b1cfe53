namespace PririLix.IronVnc.Core;

/// <summary>
/// What the server asks for when no password is configured: the security type the handshake chose.
/// </summary>
public readonly record struct VncCredentialsRequirement(VncSecurityType SecurityType);
