/*
 * Keeps a single RoboForm vault in static state and exposes its accounts. Initialize opens the
 * vault with a device id stored in the options, and uses the nested UI class to ask the user for a
 * second factor. GetAccounts returns null until Initialize has set the vault; after that it
 * returns only the parsed accounts. The Find helpers read a domain, password or username from an
 * account's fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PasswordManagerAccess.RoboForm;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RoboFormManager
    {
        private static bool IsInitialized => Vault != null;

        private static Vault Vault { get; set; }

        public class TwoFactor : Ui
        {
            /// <summary>
            /// If the dialog is canceled, an answer is still returned, with an empty password and
            /// the device not remembered.
            /// </summary>
            public override Ui.SecondFactorPassword ProvideSecondFactorPassword(string kind)
            {
                string password = "";
                bool storeDevice = false;

                var result = Kernel.UIService.SelectRoboFormTwoFactorPassword();

                if (!result.Canceled)
                {
                    password = result.Result;
                    storeDevice = result.Remember;
                }

                return new Ui.SecondFactorPassword(password, storeDevice);
            }
        }
        public static string FindDomainValue(Account account, string customDomainKey)
        {
            // The lowercased field name must appear inside customDomainKey, so the key "domain"
            // matches a field named "Domain" and also one named "main"; the first match wins.
            var customKeyField = account.Fields.FirstOrDefault(x => customDomainKey.Contains(x.Name.ToLower()));
            // A field with a blank name counts as no match, and an empty string is returned.
            if (!string.IsNullOrWhiteSpace(customKeyField.Name))
            {
                return customKeyField.Value;
            }

            return string.Empty;
        }

        public static string FindPasswordValue(Account account, string passwordKey)
        {
            // A blank key falls back to the password the library guessed for the account.
            if (string.IsNullOrWhiteSpace(passwordKey))
            {
                return account.GuessedPassword;
            }

            // Matches the whole name, ignoring case, unlike the substring rule used for the
            // domain.
            var customKeyField = account.Fields.FirstOrDefault(x => string.Equals(x.Name, passwordKey, StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrWhiteSpace(customKeyField.Name))
            {
                return customKeyField.Value;
            }

            return string.Empty;
        }

        public static string FindUsernameValue(Account account, string usernameKey)
        {
            if (string.IsNullOrWhiteSpace(usernameKey))
            {
                return account.GuessedUsername;
            }

            var customKeyField = account.Fields.FirstOrDefault(x => string.Equals(x.Name, usernameKey, StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrWhiteSpace(customKeyField.Name))
            {
                return customKeyField.Value;
            }

            return string.Empty;
        }

        public static Account[] GetAccounts()
        {
            if (!IsInitialized)
                return null;

            List<Account> goodAccounts = new List<Account>();
            List<Account> badAccounts = new List<Account>();
            foreach (var account in Vault.Accounts)
            {
                // Accounts carrying this marker URL are left out of the result.
                if (account.Url == "failed to parse")
                    badAccounts.Add(account);
                else
                    goodAccounts.Add(account);
            }

            if (badAccounts.Any())
            {
                // Logs at most five skipped accounts, each as Path/Name, or as Name alone when the
                // path is empty.
                LogManager.LogDebug($"Unable to parse the following RoboForm accounts (top 5): \r\n{string.Join("", badAccounts.Take(5).Select(c => (string.IsNullOrEmpty(c.Path) ? c.Name : c.Path + "/" + c.Name) + "\r\n"))}...");
            }


            return goodAccounts.ToArray();
        }

        public static bool Initialize(string username, string password)
        {
            try
            {
                // The device id is created once and kept in the options, so later opens reuse it.
                if (string.IsNullOrWhiteSpace(Kernel.OptionService.Options.RoboFormDevideId))
                {
                    Kernel.OptionService.Options.RoboFormDevideId = Vault.GenerateRandomDeviceId();
                }

                try
                {
                    // If Open throws, the assignment never happens, so Vault keeps its earlier
                    // value while the method returns false.
                    Vault = Vault.Open(username, password, Kernel.OptionService.Options.RoboFormDevideId, new TwoFactor());
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(ex);
                    return false;
                }

                return Vault != null;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }
    }
}
