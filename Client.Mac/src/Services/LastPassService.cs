using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using PasswordManagerAccess.LastPass;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The LastPass vault of the last sign-in (PasswordManagerAccess): its accounts by ID. A refused sign-in is
    /// shown and leaves the service uninitialized, which its callers check.
    /// </summary>
    public class LastPassService : ILastPassService
    {
        private Vault vault;

        public string ServiceName => "LastPassService";

        public bool IsInitialized => vault != null;

        public IEnumerable<Account> AccountList() => vault?.Accounts;

        /// <summary>
        /// Signs in with the entry's account and password, the password asked for when the entry says so.
        /// </summary>
        public void Init(CredentialsConnection credentialsConnection)
        {
            vault = null;
            var password = credentialsConnection.LastPassPassword;
            if (credentialsConnection.LastPassAlwaysPromptForPassword)
            {
                password = Kernel.UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_LastPass, ImageResources.GetSvgLargeImage(SvgNames.LastPass));
                if (string.IsNullOrEmpty(password))
                {
                    return;
                }
            }

            try
            {
                vault = Vault.Open(credentialsConnection.LastPassAccountName, password);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                Kernel.UIService.ShowErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// The account picked from the entry's vault; null when the sign-in is refused or the pick cancelled.
        /// </summary>
        public Account SelectLastPassEntry(CredentialsConnection credentialConnection)
        {
            Init(credentialConnection);
            if (!IsInitialized)
            {
                return null;
            }

            var result = Kernel.UIService.ShowSelectLastPassEntry(AccountList(), credentialConnection.LastPassAccountName);
            return !result.Canceled && TryGetItem(result.UuId, out var account) ? account : null;
        }

        public bool TryGetItem(string accountId, out Account account)
        {
            account = vault?.Accounts.FirstOrDefault(a => a.Id == accountId);
            return account != null;
        }
    }
}
