namespace Daldevel.Licensing.Entities
{
    /// <summary>
    /// A licence token as read from the licence server or a licence file: its raw token, not yet
    /// verified (RegistrationManager.ValidateTokenJWT checks it, and no token verifies in this source).
    /// </summary>
    public class DaldevelLicense
    {
        public TokenMetadata TokenMetadata { get; set; } = new TokenMetadata();
    }
}
