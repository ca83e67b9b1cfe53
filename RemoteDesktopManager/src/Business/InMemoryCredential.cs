/*
 * Keeps a username, domain and password in memory for the connection named by
 * CredentialConnectionID; the constructor stores the password only in SecureString form.
 */
using System.Security;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class InMemoryCredential
    {
        public InMemoryCredential(string username, string domain, string password, string credentialConnectionID)
        {
            this.InMemoryUsername = username;
            this.InMemoryDomain = domain;
            // Only the ToSecureString result is stored; the plain string is not kept on the
            // object.
            this.InMemoryPassword = password.ToSecureString();
            this.CredentialConnectionID = credentialConnectionID;
        }

        public string CredentialConnectionID { get; set; }
        public string InMemoryDomain { get; set; }
        public SecureString InMemoryPassword { get; set; }
        public string InMemoryUsername { get; set; }
    }
}
