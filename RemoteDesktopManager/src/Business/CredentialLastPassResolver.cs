/*
 * Resolves an entry's username and password from a LastPass vault. When account settings apply,
 * they are first written onto the entry's own LastPass settings, and LastPassService is then
 * initialised from those settings and asked for its account list. The entry to use comes from a
 * selection dialog or from the stored LastPassUuid and is looked up with TryGetItem. Only UserName
 * and Password are set. There is no catch here, so a cancel exception from the dialog reaches the
 * caller.
 */
using System;
using System.Collections.Generic;
using Core;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.LastPass;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialLastPassResolver : CredentialResolver
    {
        public CredentialLastPassResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.All)
        { }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
                return;

            credentialConnection.LastPassAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null,
            OpenConnectionParameter openConnectionParameters = null)
        {
            // OnlyDynamic mode skips all vault access.
            if (CredentialResolveMode == CredentialResolveMode.OnlyDynamic)
                return false;

            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            CredentialsConnection credentialConnection = credConnection.Credentials;

            // Account settings overwrite the account name and password on the credentials object
            // itself and switch off the password prompt, so Init sees the saved login.
            if (credentialConnection.LastPassUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(DataSourceManager.UserSettings.LastPassSaveLocation, engine);
                // Only a blank username opens the settings dialog; a blank password does not.
                if (string.IsNullOrEmpty(userSettings.LastPassUsername))
                {
                    // Outside All mode no dialog may be shown, so the result is false.
                    if (CredentialResolveMode != CredentialResolveMode.All)
                        return false;

                    bool setAccount = UIService.ShowMyAccountSettings(MyAccountSettingsType.LastPass, engine);
                    if (!setAccount)
                        return false;

                    userSettings = MyAccountSettingsManager.GetUserSettings(DataSourceManager.UserSettings.LastPassSaveLocation, engine);
                }

                credentialConnection.LastPassAlwaysPromptForPassword = false;
                credentialConnection.LastPassAccountName = userSettings.LastPassUsername;
                credentialConnection.LastPassPassword = userSettings.LastPassPassword;
            }

            // Accounts are fetched only if Init reports success; otherwise accounts stays null.
            LastPassService.Init(credentialConnection);

            IEnumerable<Account> accounts = null;
            if (LastPassService.IsInitialized)
            {
                accounts = LastPassService.AccountList();
            }

            // A null list means the vault could not be read. An empty list is not null and carries
            // on to the lookup.
            if (accounts == null)
            {
                LogManager.LogSilentError("Unable to get content of vault", true);
                return false;
            }

            string uuId = string.Empty;
            // Cancelling the dialog throws, and nothing in this method catches it.
            if (credentialConnection.LastPassAlwaysPromptWithList)
            {
                ISelectLastPassResult result = UIService.ShowSelectLastPassEntry(accounts, credentialConnection.LastPassAccountName);
                if (result.Canceled)
                {
                    throw new UserCancelConnectionException();
                }
                uuId = result.UuId;
            }
            else
            {
                uuId = credentialConnection.LastPassUuid;
            }

            Account account;
            // The lookup goes through the service by uuid rather than through the fetched list. A
            // miss is logged with the entry's name, reported to the user and returns false.
            if (!LastPassService.TryGetItem(uuId, out account))
            {
                LogManager.LogSilentError("Unable to find account information in LastPass : " + credentialConnection.LastPassName, true);
                UIService.ShowMessage(MsgResources.UnableToLoadLastPassEntryHasItBeenDeleted);
                return false;
            }

            UserName = account.Username;
            Password = account.Password;

            return true;
        }

        /// <summary>
        /// Only a null or empty value is rejected; any other string is stored as the uuid, and list
        /// prompting is switched off so Execute uses it directly.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);

            if (String.IsNullOrEmpty(credentialDynamicValue))
                return false;

            credentialConnection.Credentials.LastPassUuid = credentialDynamicValue;
            credentialConnection.Credentials.LastPassAlwaysPromptWithList = false;
            return true;
        }
    }
}
