/*
 * Forwards the vault username, password and passphrase to ZohoVaultService and returns the
 * service's result.
 */
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ZohoVaultManager
    {
        public static bool InitializeVault(string zohoVaultUsername, string password, string zohoVaultPassphrase)
        {
            return ZohoVaultService.InitializeVault(zohoVaultUsername, password, zohoVaultPassphrase);
        }
    }
}
