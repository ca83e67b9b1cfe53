using System;
using System.Collections.Generic;
using System.Linq;
using PasswordManagerAccess.Dashlane;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Keeps the accounts from the last RefreshAccounts in one static list shared by all callers.
    /// </summary>
    public static class DashlaneHelper
    {
        public static PasswordManagerAccess.Dashlane.Account BrowseVault(PasswordManagerAccess.Dashlane.Vault vault)
        {
            return UIService.SelectDashlaneEntry(vault);
        }

        /// <summary>
        /// Reloads the cache from this vault first. The id match ignores case, and null means no
        /// match.
        /// </summary>
        public static PasswordManagerAccess.Dashlane.Account GetAccount(PasswordManagerAccess.Dashlane.Vault vault, string accountId)
        {
            RefreshAccounts(vault);

            foreach (var account in GetAccountsFromCache())
            {
                if (account.Id.Equals(accountId, StringComparison.OrdinalIgnoreCase))
                {
                    return account;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a copy, so later refreshes do not change what callers hold.
        /// </summary>
        public static PasswordManagerAccess.Dashlane.Account[] GetAccountsFromCache()
        {
            return accountList.ToArray();
        }

        private static readonly List<PasswordManagerAccess.Dashlane.Account> accountList = new List<PasswordManagerAccess.Dashlane.Account>();
        /// <summary>
        /// The cache is cleared before reading, so an empty vault or a read failure leaves it
        /// empty. Failures are shown and logged.
        /// </summary>
        public static void RefreshAccounts(PasswordManagerAccess.Dashlane.Vault vault)
        {
            accountList.Clear();
            
            try
            {
                if (vault?.Accounts == null || !vault.Accounts.Any())
                    return;
                
                accountList.AddRange(vault.Accounts);
            }
            catch (Exception ex)
            {
                UIService.ShowErrorMessage(MsgResources.UnableToAccessTheDashlaneVaultPleaseVerifyYourCredentials);
                LogManager.LogSilentError(ex);
            }
        }
    }
}
