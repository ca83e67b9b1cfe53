/*
 * Declares login status bytes; zero means success and the other listed values name failure
 * reasons.
 */
namespace PririLix.Avocent.Protocol.Avsp;

internal enum AvspLoginStatus : byte
{
    Success = 0x00,
    InvalidUser = 0x01,
    InvalidPassword = 0x02,
    Denied = 0x03,
    InUse = 0x04,
    Full = 0x08,
    ExclusiveUserInUse = 0x0E,
    NoShare = 0x0F,
    Timeout = 0x10,
    ExclusiveDenied = 0x11,
    PreemptionDenied = 0x34,
}
