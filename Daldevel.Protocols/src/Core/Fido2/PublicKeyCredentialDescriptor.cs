namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// Represents a WebAuthN/FIDO2 credential used by both MakeCredential and GetAssertion.
/// </summary>
/// <param name="Type">The credential's type, almost always public-key.</param>
/// <param name="Id">The raw bytes (so called key-handle) of the generated credential.</param>
/// <param name="Transports">The available transports to reach the authenticator, may be null.</param>
public record PublicKeyCredentialDescriptor(string Type, byte[] Id, string[] Transports = null);
