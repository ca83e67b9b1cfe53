using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    /// <summary>
    /// The sign-in credentials of the vault web service's readers, kept for the session per server and
    /// account, so a later reader reuses the credential (and the token cached on it) that last
    /// succeeded.
    /// </summary>
    public static class PasswordSecretServerResolver
    {
        private static readonly Dictionary<string, SecretServerCredential> Databases = new Dictionary<string, SecretServerCredential>();

        /// <summary>
        /// The kept credential of this server and account; else the one the entry holds; else the one
        /// the user types (null when the prompt is cancelled). The password is always asked when the
        /// entry says so or holds none.
        /// </summary>
        public static SecretServerCredential GetCredential(CredentialsConnection credentialConnection)
        {
            lock (Databases)
            {
                if (Databases.TryGetValue(GetKey(credentialConnection), out var credential))
                {
                    return credential;
                }
            }

            var userName = credentialConnection.SecretServerUsername;
            var domain = credentialConnection.SecretServerDomain;
            var password = credentialConnection.SecretServerPassword;

            if (credentialConnection.SecretServerAlwaysAskPassword || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                var login = Kernel.UIService.ShowSecretServerLogin(userName, domain, password);
                if (login == null || login.Cancel)
                {
                    return null;
                }

                userName = login.UserName;
                domain = login.Domain;
                password = login.Password;
            }

            return new SecretServerCredential(credentialConnection.SecretServerOrganization, domain, userName, password, null);
        }

        public static void AddDatabase(CredentialsConnection credentialConnection, SecretServerCredential credential)
        {
            lock (Databases)
            {
                Databases[GetKey(credentialConnection)] = credential;
            }
        }

        public static void RemoveDatabase(CredentialsConnection credentialConnection)
        {
            lock (Databases)
            {
                Databases.Remove(GetKey(credentialConnection));
            }
        }

        private static string GetKey(CredentialsConnection credentialConnection)
        {
            return string.Join("|", credentialConnection.SecretServerWebUrl, credentialConnection.SecretServerOrganization, credentialConnection.SecretServerDomain, credentialConnection.SecretServerUsername).ToLowerInvariant();
        }
    }
}
