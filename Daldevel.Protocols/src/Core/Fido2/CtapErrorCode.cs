namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// CTAP2 status codes (the first byte of an authenticator's answer).
/// </summary>
internal enum CtapErrorCode : byte
{
    Success = 0x00,
    PinInvalid = 0x31,
    NoCredentials = 0x2E,
    Other = 0x7F,
}
