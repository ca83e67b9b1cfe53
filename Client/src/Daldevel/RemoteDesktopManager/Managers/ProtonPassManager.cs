using System.Threading.Tasks;
using PasswordManagerAccess.ProtonPass;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Opens a Proton Pass account for the entry pickers.
    /// </summary>
    public static class ProtonPassManager
    {
        /// <summary>
        /// The vaults of the account signed in with the user name, password and extra password.
        /// Proton Pass's service and client library can't be had in this build (stubs/
        /// PasswordManagerAccess opens no vault), so no vault is returned and the picker stays
        /// empty.
        /// </summary>
        public static Task<Vault[]> GetVaults(string username, string password, string extraPassword)
        {
            return Task.FromResult(System.Array.Empty<Vault>());
        }
    }
}
