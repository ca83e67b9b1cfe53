/*
 * Resolves a username and password from vault accounts shown through UIService dialogs when a
 * connection opens. With the list flag set, the user picks an account. Otherwise a vault dialog
 * opens, and the account whose ID matches the stored one, ignoring case, is used. Both paths
 * cancel the connection when nothing usable comes back. InjectDynamicValue sets the stored account
 * ID and clears the list flag, so Execute then takes the ID path.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialTrueKeyResolver : CredentialResolver
    {
        public CredentialTrueKeyResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Interactive)
        {
        }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            // Clearing the list flag sends Execute down the stored-ID path.
            credentialConnection.TrueKeyAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (CredentialResolveMode == CredentialResolveMode.None)
                return false;

            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialConnection = credConnection.Credentials;

            if (credentialConnection.TrueKeyAlwaysPromptWithList)
            {
                // The list needs a user, so outside Interactive mode this returns false. A cancel,
                // or a pick with no account, cancels the connection.
                if (CredentialResolveMode != CredentialResolveMode.Interactive)
                    return false;

                var result = UIService.ShowSelectTrueKeyEntry(credentialConnection);
                if (result.Canceled)
                {
                    throw new UserCancelConnectionException();
                }

                if (result.SelectedAccount == null)
                {
                    throw new UserCancelConnectionException();
                }

                UserName = result.SelectedAccount.Username;
                Password = result.SelectedAccount.Password;
            }
            else
            {
                // The stored-ID path still opens the vault dialog. A missing vault or an empty
                // account list cancels.
                var result = UIService.ShowTrueKeyUI(credentialConnection);

                if (result.Vault == null)
                {
                    throw new UserCancelConnectionException();
                }

                var accounts = result.Vault.Accounts;

                if (accounts == null || accounts.Length < 1)
                {
                    throw new UserCancelConnectionException();
                }

                // IDs are compared as lower-case strings, so a stored "ABC-1" matches an account
                // ID that prints as "abc-1". No match cancels.
                var account = accounts.FirstOrDefault(a => a.Id.ToString().ToLowerInvariant() == credentialConnection.TrueKeyAccountID.ToLowerInvariant());

                if (account == null)
                {
                    throw new UserCancelConnectionException();
                }

                UserName = account.Username;
                Password = account.Password;
            }
            
            return true;
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // An injected value means no prompt is reported. Otherwise only the list flag counts.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;

            return credentialsConnection.TrueKeyAlwaysPromptWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var id = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(id))
                return false;

            // The injected value replaces the stored account ID as is, and it is later matched
            // ignoring case.
            credentialConnection.Credentials.TrueKeyAccountID = id;

            //Since we are already injecting the entry id, we should not prompt for entry.
            credentialConnection.Credentials.TrueKeyAlwaysPromptWithList = false;

            return true;
        }
    }
}
