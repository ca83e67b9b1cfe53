/*
 * Upgrades credential entries of the obsolete Secret Server type to the classic type and
 * translates the old flags into the newer settings. Migrate runs a fixed sequence. It switches the
 * type, derives the password-prompt and Windows-authentication flags from the web URL, and moves
 * the RADIUS flag into the two-factor mode. It then replaces inherited host credentials with
 * manual ones plus account settings, trims the URL with MigrateHost, and picks a lookup method
 * with MigrateCredentialMethod. Personal credentials go through the same path.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateSecretServerSOAPAction : MigrateConnectionAction
    {
        private const string WebUrl = "sswebservice";
        private const string WinAuthUrl = "sswinauthwebservice";
        private const char DemlimiterChar = '/';

        public override bool Migrate(Connection connection)
        {
            if (connection.ConnectionType != ConnectionType.Credential ||
                connection.Credentials.CredentialType != CredentialResolverConnectionType.SecretServerObsolete)
                return false;
            connection.Credentials.CredentialType = CredentialResolverConnectionType.SecretServerClassic;

            // This check must run before the Inherited-to-Manual rewrite below. If the order were
            // reversed, inherited entries would also be forced to always ask for the password.
            if (connection.Credentials.SecretServerWebUrl.IndexOf(WebUrl, StringComparison.OrdinalIgnoreCase) >= 0 &&
                connection.Credentials.HostCredentialSource != CredentialHostResolvingSource.Inherited)
            {
                connection.Credentials.SecretServerAlwaysAskPassword = true;
            }

            // WinAuthUrl does not contain WebUrl, so a Windows-authentication URL does not also
            // satisfy the check above.
            if (connection.Credentials.SecretServerWebUrl.IndexOf(WinAuthUrl, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                connection.Credentials.SecretServerUseWindowsAuthentication = true;
            }

            if (connection.Credentials.SecretServerUseRadiusPassword)
            {
                connection.Credentials.SecretServerUseRadiusPassword = false;
                connection.Credentials.SecretServerTwoFactorMode = SecretServerTwoFactorMode.RadiusPassword;
            }

            if (connection.Credentials.HostCredentialSource == CredentialHostResolvingSource.Inherited)
            {
                connection.Credentials.HostCredentialSource = CredentialHostResolvingSource.Manual;
                connection.Credentials.SecretServerUseMyAccountSettings = true;
            }

            // MigrateHost may shorten the URL, so it runs after every check that reads the
            // original path.
            MigrateHost(connection);

            MigrateCredentialMethod(connection);

            return true;
        }

        public override bool MigrateMyPersonalCredentials(Connection connection)
        {
            return Migrate(connection);
        }


        /// <summary>
        /// Chooses one lookup method by precedence: secret ID, then search filter, then name. It
        /// clears the fields the chosen method does not use; for example, an ID plus a filter keeps
        /// the ID and drops the filter.
        /// </summary>
        private static void MigrateCredentialMethod(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.Credentials.SecretServerSecretId))
            {
                connection.Credentials.SecretServerCredentialMethod = SecretServerCredentialMethod.SecretID;
                connection.Credentials.SecretServerFilter = string.Empty;
            }
            else if (!string.IsNullOrEmpty(connection.Credentials.SecretServerFilter))
            {
                connection.Credentials.SecretServerCredentialMethod = SecretServerCredentialMethod.Search;
                connection.Credentials.SecretServerSecretId = string.Empty;
                connection.Credentials.SecretServerName = string.Empty;
            }
            else
            {
                connection.Credentials.SecretServerCredentialMethod = SecretServerCredentialMethod.Name;
                connection.Credentials.SecretServerSecretId = string.Empty;
                connection.Credentials.SecretServerFilter = string.Empty;
            }
        }

        /// <summary>
        /// Cuts the URL back to scheme and authority, keeping the first path segment only when
        /// there are more than two segments. For example, segments ss, webservices,
        /// sswebservice.asmx give the authority plus /ss, while two segments give the bare
        /// authority. URLs that are not absolute, or whose segments never mention either service
        /// name, are left unchanged.
        /// </summary>
        private static void MigrateHost(Connection connection)
        {
            if (!Uri.TryCreate(connection.Credentials.SecretServerWebUrl, UriKind.Absolute, out var uri) ||
                string.IsNullOrEmpty(uri.AbsolutePath))
            {
                return;
            }

            var pathParts = uri.AbsolutePath.Split(new[] { DemlimiterChar }, StringSplitOptions.RemoveEmptyEntries);

            if (ArrayUtils.IsNullOrEmpty(pathParts))
            {
                return;
            }

            if (pathParts.Any(x => x.Contains(WebUrl, StringComparison.OrdinalIgnoreCase) ||
                                   x.Contains(WinAuthUrl, StringComparison.OrdinalIgnoreCase)))
            {
                if (pathParts.Length > 2)
                {
                    connection.Credentials.SecretServerWebUrl =
                        $"{uri.GetLeftPart(UriPartial.Authority)}/{pathParts[0]}";
                }
                else
                {
                    connection.Credentials.SecretServerWebUrl = uri.GetLeftPart(UriPartial.Authority);
                }
            }
        }
    }
}
