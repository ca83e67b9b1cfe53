namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// Response from getAssertion operation.
/// </summary>
public record GetAssertionResponse
{
    /// <summary>
    /// Credential descriptor that was used (may be null if credential selection was used).
    /// </summary>
    public PublicKeyCredentialDescriptor? Credential {get;init;}

    /// <summary>
    /// Authenticator data.
    /// </summary>
    public required byte[] AuthenticatorData {get;init;}

    /// <summary>
    /// Signature over client data hash + authenticator data.
    /// </summary>
    public required byte[] Signature {get;init;}

    /// <summary>
    /// User entity (for discoverable credentials).
    /// </summary>
    public UserEntity? User {get;init;}

    /// <summary>
    /// Number of credentials available (for resident key selection).
    /// </summary>
    public int? NumberOfCredentials {get;init;}

    /// <summary>
    /// If multiple credentials are available, whether the user selected one.
    /// </summary>
    public bool? UserSelected {get;init;}

    /// <summary>
    /// Large blob key for large blob support.
    /// </summary>
    public byte[]? LargeBlobKey {get;init;}

    /// <summary>
    /// Raw flags byte from authenticator data.
    /// </summary>
    public byte Flags => AuthenticatorData[32];

    /// <summary>
    /// Signature counter from authenticator data.
    /// </summary>
    public int Counter => (AuthenticatorData[33] << 24) | (AuthenticatorData[34] << 16) | (AuthenticatorData[35] << 8) | AuthenticatorData[36];
}
