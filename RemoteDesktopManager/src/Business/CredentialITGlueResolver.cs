/*
 * Resolves a connection's username and password from an IT Glue password item. Execute either lets
 * the user pick an item from a list for the stored organization, or builds a credential from the
 * stored password name, organization name and password ID. ITGlueManager.GetPassword then fills
 * that credential, and its username and password are copied into the inherited properties.
 * InjectDynamicValue replaces the stored password ID and clears both prompt flags, so the next
 * Execute takes the stored-ID path.
 */
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialITGlueResolver : CredentialResolver
    {
        public CredentialITGlueResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection,
            CredentialResolveMode.WhenNoCredentialEntry)
        {
        }

        /// <summary>
        /// Clearing both flags turns prompting off and makes Execute use the stored password ID
        /// instead of the list; a null argument is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {

            if (credentialConnection == null)
            {
                return;
            }

            credentialConnection.PromptForCredential = false;
            credentialConnection.ITGlueAlwaysPromptPasswordWithList = false;
        }

        /// <summary>
        /// Returns true once username and password are set, and false in Never mode or on any error
        /// other than a user cancel, which is rethrown unchanged.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination,
            Managers.ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.Never)
                {
                    return false;
                }

                base.Execute(credConnection, owner, destination, engine, resolveParameters, null);

                var credentialConnection = credConnection.Credentials;

                if (credentialConnection.ITGlueAlwaysPromptPasswordWithList)
                {
                    var result = UIService.ShowSelectITGlueEntry(credentialConnection.ITGlueApiKey,
                        credentialConnection.ITGlueRegion, credentialConnection.ITGlueOrganizationID,
                        credentialConnection.ITGlueOrganizationName);

                    // A confirmed dialog with no item selected is treated the same as a cancel.
                    if (result.Canceled || result.ITGlueCredential == null)
                    {
                        throw new UserCancelConnectionException();
                    }

                    var item = result.ITGlueCredential;

                    // GetPassword fills the item in place; a false result ends the attempt as a
                    // cancel, not as a logged error.
                    if (!ITGlueManager.GetPassword(credentialConnection.ITGlueApiKey,
                        credentialConnection.ITGlueOrganizationID, item, credentialConnection.ITGlueRegion))
                    {
                        throw new UserCancelConnectionException();
                    }

                    UserName = item.Username;
                    Password = item.Password;
                }
                else
                {
                    // Username and password start empty and are read back from this object after
                    // GetPassword succeeds.
                    var credential = new ITGlueCredential(
                        credentialConnection.ITGluePasswordName, string.Empty, string.Empty,
                        credentialConnection.ITGlueOrganizationName, credentialConnection.ITGluePasswordID);

                    if (!ITGlueManager.GetPassword(credentialConnection.ITGlueApiKey,
                        credentialConnection.ITGlueOrganizationID, credential, credentialConnection.ITGlueRegion))
                    {
                        throw new UserCancelConnectionException();
                    }

                    UserName = credential.Username;
                    Password = credential.Password;
                }

                return true;
            }
            catch (Exception e)
            {
                // Cancels propagate so the caller can stop the connection; other errors are logged
                // silently and show up only as a false return.
                if (ErrorManager.IsException<UserCancelConnectionException>(e))
                    throw;

                LogManager.LogSilentErrorWithoutErrorHandling(e);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value already supplies the password ID, so no list prompt is reported.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }
            return credentialsConnection.ITGlueAlwaysPromptPasswordWithList;
        }

        /// <summary>
        /// Besides the ID, both prompt flags are cleared so Execute goes straight to the stored-ID
        /// path with the injected value; null connections, unsupported credential types or an empty
        /// value return false with no change.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner,  CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null ||
                !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            var dynamicValue = GetCredentialDynamicValue(owner, destination);

            if (string.IsNullOrEmpty(dynamicValue))
            {
                return false;
            }

            credentialConnection.Credentials.ITGluePasswordID = dynamicValue;
            credentialConnection.Credentials.PromptForCredential = false;
            credentialConnection.Credentials.ITGlueAlwaysPromptPasswordWithList = false;

            return true;
        }
    }
}
