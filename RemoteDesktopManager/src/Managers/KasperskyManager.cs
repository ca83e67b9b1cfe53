using System;
using System.Linq;
using PasswordManagerAccess.Kaspersky;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Holds the Kaspersky Password Manager vault opened by the last successful Initialize; lookups read it.
    /// </summary>
    public static class KasperskyManager
    {
        private static Vault vault;

        /// <summary>
        /// Opens the vault with these login details; a failure is logged, clears the open vault and gives false.
        /// </summary>
        public static bool Initialize(string email, string password, string masterPassword)
        {
            try
            {
                vault = Vault.Open(email, password, masterPassword);
                return true;
            }
            catch (Exception ex)
            {
                vault = null;
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }

        /// <summary>
        /// The credential with that ID in the account with that ID, or null.
        /// </summary>
        public static Credentials GetCredential(string accountId, string credentialId)
        {
            return vault?.Accounts.FirstOrDefault(a => a.Id == accountId)?.Credentials.FirstOrDefault(c => c.Id == credentialId);
        }
    }
}
