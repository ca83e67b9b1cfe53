/*
 * Bridges the Dashlane vault library to the app. The accounts of an opened vault are copied into
 * one static list, and GetAccount refreshes that list before searching it by Id, ignoring case.
 * GetDeviceID opens the vault only so the device gets registered. BrowseVault hands the choice of
 * an entry to the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PasswordManagerAccess.Dashlane;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class DashlaneHelper
    {
        public static PasswordManagerAccess.Dashlane.Account BrowseVault(PasswordManagerAccess.Dashlane.Vault vault)
        {
            return UIService.SelectDashlaneEntry(vault);
        }

        /// <summary>
        /// Each call replaces the cache with the vault's current accounts. The result is the first
        /// account whose Id matches, ignoring case, or null when none does.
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
        /// Registers this computer with Dashlane for the account (the library keeps the device key through
        /// DashlaneSecureStorage) and gives that key; empty, with the error shown and logged, when the vault
        /// can't be opened.
        /// </summary>
        public static string GetDeviceID(string username, string password)
        {
            try
            {
                PasswordManagerAccess.Dashlane.Vault.Open(username, password, new DashlaneUI(), new DashlaneSecureStorage());
                return OptionManager.Options.DashlaneDeviceUKI;
            }
            catch (Exception ex)
            {
                UIService.ShowErrorMessage(MsgResources.UnableToAccessTheDashlaneVaultPleaseVerifyYourCredentials);
                LogManager.LogSilentError(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns a copy, so a later refresh does not change an array that was already handed out.
        /// </summary>
        public static PasswordManagerAccess.Dashlane.Account[] GetAccountsFromCache()
        {
            return accountList.ToArray();
        }

        /// <summary>
        /// One static list is shared by every caller and every vault. RefreshAccounts is the only
        /// method that writes to it.
        /// </summary>
        private static readonly List<PasswordManagerAccess.Dashlane.Account> accountList = new List<PasswordManagerAccess.Dashlane.Account>();
        public static void RefreshAccounts(PasswordManagerAccess.Dashlane.Vault vault)
        {
            // The list is cleared first, so a null or empty vault, or a failure, leaves the cache
            // empty rather than holding a previous vault's accounts.
            accountList.Clear();
            
            try
            {
                if (vault?.Accounts == null || !vault.Accounts.Any())
                    return;
                
                accountList.AddRange(vault.Accounts);
            }
            catch (Exception ex)
            {
                // A failure to read the vault is shown to the user and logged without a prompt,
                // and is not thrown.
                UIService.ShowErrorMessage(MsgResources.UnableToAccessTheDashlaneVaultPleaseVerifyYourCredentials);
                LogManager.LogSilentError(ex);
            }
        }
    }
}
