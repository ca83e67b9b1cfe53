using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using PasswordManagerAccess.ZohoVault;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The Zoho Vault of the last sign-in (PasswordManagerAccess): its accounts by ID. A refused sign-in is shown (its
    /// callers leave the message to the service).
    /// </summary>
    public class ZohoVaultService : IZohoVaultService
    {
        private Vault vault;

        public string ServiceName => "ZohoVaultService";

        public Account GetAccount(string id) => vault?.Accounts.FirstOrDefault(a => a.Id == id);

        public Account[] GetAccounts() => vault?.Accounts ?? [];

        public bool InitializeVault(string username, string password, string passphrase)
        {
            vault = null;
            try
            {
                vault = Vault.Open(username, password, passphrase);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                Kernel.UIService.ShowErrorMessage(e.Message);
            }

            return vault != null;
        }
    }
}
