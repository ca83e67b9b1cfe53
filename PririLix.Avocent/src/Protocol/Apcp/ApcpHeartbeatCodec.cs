/*
 * Declares the Apcp channel selector bytes, the capability bits that combine into one 32-bit mask,
 * and the connection types, which reuse the matching capability bit values.
 */
namespace PririLix.Avocent.Protocol.Apcp;

internal enum ApcpChannel : byte
{
    Primary = 0x03,
    Secondary = 0x04,
}

[Flags]
internal enum ApcpCapabilities : uint
{
    ClearTcp = 0x0000_0001u,
    Rc4 = 0x0000_0002u,
    AnonymousTls = 0x0000_0004u,
    CertificateTls = 0x0000_0008u,
    Heartbeat = 0x0000_0100u,
    Extension0200 = 0x0000_0200u,
    Extension0400 = 0x0000_0400u,
    ReconnectClear = 0x0000_0800u,
}

internal enum ApcpConnectionType : uint
{
    None = 0x0000_0000u,
    ClearTcp = 0x0000_0001u,
    AnonymousTls = 0x0000_0004u,
    CertificateTls = 0x0000_0008u,
}
