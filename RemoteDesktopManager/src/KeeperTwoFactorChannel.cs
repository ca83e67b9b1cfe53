namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a Keeper two-factor code reaches the user (the Keeper SDK's TwoFactorChannel, under
    /// names the front end translates).
    /// </summary>
    public enum KeeperTwoFactorChannel
    {
        Other,
        Authenticator,
        TextMessage,
        DuoSecurity,
        RSASecurID,
        KeeperDNA,
        SecurityKey,
        Backup,
    }
}
