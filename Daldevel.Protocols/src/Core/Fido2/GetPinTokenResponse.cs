namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// Response containing the PIN token.
/// </summary>
public record GetPinTokenResponse(byte[] PinToken);
