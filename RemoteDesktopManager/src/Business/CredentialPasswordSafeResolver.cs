/*
 * Reads credentials from a Password Safe database file named on the connection. Execute expands
 * variables in the file path and makes sure the file exists. When prompting is on, it lets the
 * user pick an entry in a dialog; otherwise it opens the file with PasswordSafeReader and reads
 * the user name and password for the stored UUID. InjectDynamicValue stores an override UUID and
 * turns prompting off, which sends Execute down the direct-read path.
 */
using System.IO;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPasswordSafeResolver : CredentialResolver
    {
        public CredentialPasswordSafeResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ConnectionOpen)
        {
        }

        /// <summary>
        /// Only the generic prompt flag is reset; a null connection is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection != null)
            {
                credentialConnection.PromptForCredential = false;
            }
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (CredentialResolveMode == CredentialResolveMode.None)
                return false;

            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialConnection = credConnection.Credentials;
            var databasePath = VariableManager.ExpandVariables(credentialConnection.PasswordSafeDatabase);

            // A missing file shows an error and cancels the connection before any prompt or read
            // happens.
            if (!File.Exists(databasePath) )
            {
                ShowErrorMessage(Properties.MsgResources.UnableToFindPasswordSafeDatabase);
                throw new UserCancelConnectionException();
            }

            // With prompting on, the stored UUID is not used and the dialog result is taken
            // instead; outside ConnectionOpen mode, no dialog is shown and false is returned.
            if (credentialConnection.PromptForCredential)
            {
                if (this.CredentialResolveMode != CredentialResolveMode.ConnectionOpen)
                    return false;

                var result = UIService.SelectPasswordSafeEntry(credentialConnection);

                if (!result.Canceled)
                {
                    UserName = result.Username;
                    Password = result.Password;
                    return true;
                }
                else
                {
                    throw new UserCancelConnectionException();
                }
            }
            // The reader is disposed when the block ends. An unknown UUID shows an error and
            // cancels rather than returning empty credentials.
            using (var safeReader = new PasswordSafeReader(databasePath))
            {
                if (!safeReader.IsUiidExists(credentialConnection.PasswordSafeUuid))
                {
                    ShowErrorMessage(Properties.MsgResources.CredentialNotFound);
                    throw new UserCancelConnectionException();
                }

                UserName = safeReader.GetUserName(credentialConnection.PasswordSafeUuid);
                Password = safeReader.GetPassword(credentialConnection.PasswordSafeUuid);
            }

            return true;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(credentialDynamicValue))
                return false;

            //This function only has to deal with its own connection, other types are implemented in their dedicated Credential Resolver.
            credentialConnection.Credentials.PasswordSafeUuid = credentialDynamicValue;
            credentialConnection.Credentials.PromptForCredential = false;
            return true;
        }
    }
}
