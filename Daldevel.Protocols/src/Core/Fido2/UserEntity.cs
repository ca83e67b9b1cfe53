namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// Represents the WebAuthN/FIDO2 user entity required by MakeCredential. The entity
/// is stored by authenticators along the credential for MakeCredential.
/// </summary>
/// <param name="Id">A unique ID for this user stored in consumer software, not null, key UserEntityId.</param>
/// <param name="Name">A user friendly name like a username or an email address, not null, key UserEntityName.</param>
/// <param name="DisplayName">A user friendly name suitable for UI display, not null, key UserEntityDisplayName.</param>
public record UserEntity(byte[] Id, string Name, string DisplayName);
