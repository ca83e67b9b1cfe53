/*
 * Fetches a user name and password for one credential entry on a Pleasant Password Server. Execute
 * first checks that the reader has a server address. It prompts for an entry when prompting is on
 * or no entry id is stored, then reads the entry's password and its record; either lookup
 * returning null gives false. InjectDynamicValue stores an override entry id, which lets Execute
 * skip the prompt when prompting is off.
 */
using System;
using System.Security;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using PassMan.Client.ServiceModels;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPleasantPasswordServerResolver : CredentialResolver
    {
        public CredentialPleasantPasswordServerResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ConnectionOpen)
        {
        }

        /// <summary>
        /// Returns the id of the entry chosen in the dialog, or null if the dialog is cancelled.
        /// </summary>
        public static string PromptForCredential(Connection credential, PleasantPasswordServerSearchSettings settings)
        {
            var result = UIService.ShowSelectPleasantPasswordServerEntry(credential);

            if (!result.Canceled)
                return result.ID;

            return null;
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

            using (var pleasantPasswordReader = new PleasantPasswordServerReader(credConnection))
            {
                // A null server URI shows an error and cancels the connection rather than
                // returning false.
                if (pleasantPasswordReader.Uri == null)
                {
                    ShowErrorMessage(Properties.MsgResources.UnableToConnectToPleasantPasswordServerPleaseVerifySettingsAndTryAgain);
                    throw new UserCancelConnectionException();
                }

                // Prompting takes precedence over any stored id. The picked id is written back to
                // the connection, so a cancelled dialog stores null there. Outside ConnectionOpen
                // mode, no dialog is shown and false is returned.
                if (credentialConnection.PromptForCredential || string.IsNullOrEmpty(credentialConnection.PleasantPasswordServerCredentialID))
                {
                    if (this.CredentialResolveMode != CredentialResolveMode.ConnectionOpen)
                        return false;

                    //If prompt, the other choice are not relevant
                    credentialConnection.PleasantPasswordServerCredentialID =
                        PromptForCredential(credConnection, new PleasantPasswordServerSearchSettings(credentialConnection.PleasantPasswordServerCredentialSearchMode, credentialConnection.PleasantPasswordServerSpecificEntryID, credentialConnection.PleasantPasswordServerSpecificFolderID));
                }

                // The password is read before the record; if either is null, false is returned and
                // the resolver fields stay unset.
                var password = pleasantPasswordReader.GetCredentialPassword(credentialConnection.PleasantPasswordServerCredentialID);

                if (password == null)
                    return false;

                SCredential credential = pleasantPasswordReader.GetCredential(credentialConnection.PleasantPasswordServerCredentialID);

                if (credential == null)
                    return false;

                UserName = credential.Username;
                Password = password;

                return true;
            }
        }

        /// <summary>
        /// The override value is the entry id itself. The prompt flag is left as it is, so an entry
        /// with PromptForCredential set still prompts in Execute.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(credentialDynamicValue))
                return false;

            //This function only has to deal with its own connection, other types are implemented in their dedicated Credential Resolver.
            credentialConnection.Credentials.PleasantPasswordServerCredentialID = (credentialDynamicValue);
            return true;
        }
    }
}
