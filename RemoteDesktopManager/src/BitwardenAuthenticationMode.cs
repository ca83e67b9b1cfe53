namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the user's Bitwarden account signs in (My account settings); ClientId signs in with the
    /// API key's client ID and secret.
    /// </summary>
    public enum BitwardenAuthenticationMode
    {
        Unknown,
        ClientId,
        UsernamePassword,
        ApiKey,
        Vault,
    }
}
