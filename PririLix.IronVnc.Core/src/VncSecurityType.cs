/*
 * Lists RFB security type codes as byte values, matching the one-byte security type field of the
 * RFB handshake.
 */
namespace PririLix.IronVnc.Core;

/// <summary>
/// RFB authentication security type.
/// </summary>
public enum VncSecurityType : byte
{
    None = 1,
    VncAuthentication = 2,
    RsaAes = 5,
    RsaAesUnencrypted = 6,
    RsaAesTwoStep = 13,
    Tight = 16,
    Ultra = 17,
    Tls = 18,
    VeNCrypt = 19,
    Sasl = 20,
    DiffieHellman = 30,
    ArdAskToObserve = 31,
    ArdAskToControl = 32,
    MsLogonII = 113,
    DsmPluginOld = 114,
    DsmPlugin = 115,
    MsLogonIII = 118,
    /// <summary>
    /// At 129 this is the largest code, still within the byte range.
    /// </summary>
    RsaAes256 = 129,
}
