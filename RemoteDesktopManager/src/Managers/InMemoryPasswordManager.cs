/*
 * Keeps credentials typed at a login prompt in one shared list, tied to connections by ID: Setup
 * prompts via UIService and appends, Get returns the first match, Clear removes all matches.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class InMemoryPasswordManager
    {
        #region fields & properties

        public static List<InMemoryCredential> InMemoryCredentials { get; set; } = new List<InMemoryCredential>();

        #endregion
        
        #region methods

        public static void ClearInMemoryCredential(string connectionID)
        {
            // If the list property was set to null, this removes nothing; Get likewise returns
            // null instead of searching.
            InMemoryCredentials?.RemoveAll(c => c.CredentialConnectionID == connectionID);
        }

        public static InMemoryCredential GetInMemoryCredential(string connectionID)
        {
            return InMemoryCredentials?.FirstOrDefault(c => c.CredentialConnectionID == connectionID);
        }

        public static InMemoryCredential SetupInMemoryCredential(string username, string domain, string credentialConnectionID)
        {
            var userLoginResult = UIService.ShowUserLogin(username, domain, string.Empty);

            if (userLoginResult == null || userLoginResult.Cancel)
            {
                return null;
            }
            
            var cred = new InMemoryCredential(userLoginResult.UserName, userLoginResult.Domain, userLoginResult.Password, credentialConnectionID);
            // There is no check for an existing ID, so repeating setup adds duplicates and Get
            // keeps returning the earliest one.
            InMemoryCredentials.Add(cred);

            return cred;
        }

        #endregion
    }
}
