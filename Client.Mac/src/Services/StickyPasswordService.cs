using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using PasswordManagerAccess.StickyPassword;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The Sticky Password vault of the last sign-in (PasswordManagerAccess): its accounts by ID. A refused sign-in
    /// is shown.
    /// </summary>
    public class StickyPasswordService : IStickyPasswordService
    {
        public string ServiceName => "StickyPasswordService";

        public bool IsInitialized => Vault != null;

        public Vault Vault { get; private set; }

        public Account GetAccount(long id) => Vault?.Accounts.FirstOrDefault(a => a.Id == id);

        public Account[] GetAccounts() => Vault?.Accounts ?? [];

        public bool Initialize(string username, string password)
        {
            Vault = null;
            try
            {
                Vault = Vault.Open(username, password);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                Kernel.UIService.ShowErrorMessage(e.Message);
            }

            return IsInitialized;
        }
    }
}
