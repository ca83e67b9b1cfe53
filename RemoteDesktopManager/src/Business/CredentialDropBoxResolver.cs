/*
 * Resolves a user name and password from a DropBox password vault. Execute can take the account
 * name from My Account settings, initialises DropBoxManager with the credentials and resolve mode,
 * reads the account list, and looks up the entry by its stored id. It then copies the entry's user
 * name and password into the inherited properties. Unexpected errors are shown, logged and
 * reported as false, while UserCancelConnectionException still propagates to the caller.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.DropboxPasswords;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialDropBoxResolver : CredentialResolver
    {
        public CredentialDropBoxResolver(CredentialsConnection credentialsConnection) 
            : base(credentialsConnection, CredentialResolveMode.FullCredentials)
        {
        }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            // With the list prompt cleared, Execute looks up the stored DropBoxId.
            credentialConnection.DropBoxAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, 
            CredentialRepositoryDestination destination, ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                // NoCredentials mode returns false before anything is initialised.
                if (CredentialResolveMode == CredentialResolveMode.NoCredentials)
                {
                    return false;
                }
                
                var readyToResolve = base.Execute(credConnection, owner, destination, engine, resolveParameters);
                var cc = credConnection.Credentials;

                if (cc.DropBoxUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    var settings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.DropBoxSaveLocation, engine);

                    // A missing account name aborts with false only outside FullCredentials mode;
                    // in FullCredentials mode the possibly empty name is still written into
                    // cc.DropBoxAccountName, changing the connection.
                    if (string.IsNullOrEmpty(settings.DropBoxUsername) && (CredentialResolveMode != CredentialResolveMode.FullCredentials))
                    {
                        return false;
                    }

                    cc.DropBoxAccountName = settings.DropBoxUsername;
                }

                DropBoxManager.Init(cc, CredentialResolveMode);
                
                // A null list covers both a manager that did not initialise and a failed read, and
                // either case cancels the connection.
                var entries = DropBoxManager.IsInitialized ? DropBoxManager.AccountList() : null;

                if (entries == null)
                {
                    LogManager.LogDebug(@"Unable to get content of vault", DebugLevel.Warning);
                    throw new UserCancelConnectionException();
                }

                var entryId = string.Empty;

                // With the list prompt on, entryId stays empty and only FullCredentials mode
                // continues; otherwise the stored DropBoxId is looked up.
                if (cc.DropBoxAlwaysPromptWithList)
                {
                    if (CredentialResolveMode != CredentialResolveMode.FullCredentials)
                    {
                        return false;
                    }
                }
                else
                {
                    entryId = cc.DropBoxId;
                }

                // A failed lookup is logged with the entry name, shown as a possibly deleted
                // entry, and cancels the connection.
                if (!DropBoxManager.TryGetItem(entryId, out Account account))
                {
                    LogManager.LogDebug(@"Unable to find account information in DropBox : " + cc.DropBoxName, DebugLevel.Warning);
                    ShowMessage(MsgResources.UnableToLoadDropBoxEntryHasItBeenDeleted);
                    throw new UserCancelConnectionException();
                }

                UserName  = account.Username;
                Password = account.Password;

                return true;
            }
            catch (Exception exception) when (!(exception is UserCancelConnectionException))
            {
                // The exception filter lets UserCancelConnectionException escape; every other
                // error is shown, logged and turned into a false result.
                ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                LogManager.LogSilentErrorWithoutErrorHandling(exception);
                return false;
            }
        }

        /// <summary>
        /// A dynamic value means the id is supplied, so no prompt is reported; otherwise the
        /// resolver's own list-prompt flag decides.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.DropBoxAlwaysPromptWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            var credentialId = GetCredentialDynamicValue(owner, destination);

            if (string.IsNullOrEmpty(credentialId))
            {
                return false;
            }

            // The injected id becomes DropBoxId, while DropBoxAlwaysPromptWithList keeps its
            // current value.
            credentialConnection.Credentials.DropBoxId = credentialId;
            return true;
        }
    }
}
