/*
 * Resolves credentials stored in a Pass Portal vault for a connection being opened. Execute takes
 * the vault login either from the connection's own fields or from the user's account settings. It
 * passes that login to a PassPortalReader, which may ask for an organization passphrase and a
 * password choice before it yields the user name and password. InjectDynamicValue works the other
 * way: it unpacks a pipe-separated override value into the connection's stored password fields and
 * clears the prompt flags. ClearPromptParameters and HasPromptForCredentials reset or read those
 * same prompt flags.
 */
using System;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPassPortalResolver : CredentialResolver
    {
        /// <summary>
        /// Starts in ConnectionOpen mode; Execute returns false without doing anything only when
        /// the mode is None.
        /// </summary>
        public CredentialPassPortalResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ConnectionOpen)
        {
        }

        /// <summary>
        /// Resets the generic prompt flag and the password-list prompt flag; a null connection is
        /// ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection != null)
            {
                credentialConnection.PromptForCredential = false;
                credentialConnection.PassPortalPromptWithPasswordList = false;
            }
        }

        /// <summary>
        /// Fills UserName and Password, and Domain only on the custom-credentials path, then
        /// returns true. Any cancel along the way surfaces as UserCancelConnectionException rather
        /// than a false result.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (CredentialResolveMode == CredentialResolveMode.None)
                return false;

            // The base call runs before any Pass Portal lookup, and its return value is not used.
            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialConnection = credConnection.Credentials;
            var username = credentialConnection.PassPortalUsername;
            var password = credentialConnection.PassPortalPassword;

            // Account settings replace the per-connection login only when the entry asks for them
            // and policy does not disable them.
            if (credentialConnection.PassPortalUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var myaccountSettings =
                    MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.PassPortalSaveLocation, engine);
                // If the saved account login lacks a user name or password, the settings dialog is
                // shown; closing it without confirming cancels the connection.
                if (string.IsNullOrEmpty(myaccountSettings.PassPortalUsername) ||
                    string.IsNullOrEmpty(myaccountSettings.PassPortalPassword))
                {
                    if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.PassPortal, engine))
                        throw new UserCancelConnectionException();
                }

                username = myaccountSettings.PassPortalUsername;
                password = myaccountSettings.PassPortalPassword;
            }

            // The reader is disposed when this block ends, so every value needed from it is copied
            // into the resolver properties inside.
            using (var passPortalReader = new PassPortalReader(credentialConnection, username, password))
            {
                // CacheRequestUserResult has to succeed before the passphrase and password-list
                // steps run; a false result from any of these steps is treated as a user cancel.
                if (!passPortalReader.CacheRequestUserResult())
                    throw new UserCancelConnectionException();

                if (passPortalReader.PromptForOrganizationPassPhrase && !passPortalReader.SetOrganizationPassphrase())
                    throw new UserCancelConnectionException();

                // SetPassword is told whether an owning connection was supplied.
                if (passPortalReader.PromptForPasswordList && !passPortalReader.SetPassword((owner != null)))
                    throw new UserCancelConnectionException();

                // The custom-credentials path returns early: Domain is set only here, and
                // GetUserName and GetPassword are not called.
                if (passPortalReader.UseCustomCredentials)
                {
                    UserName = passPortalReader.CustomUsername;
                    Password = passPortalReader.CustomPassword;
                    Domain = passPortalReader.CustomDomain;
                    return true;
                }

                UserName = passPortalReader.GetUserName();
                Password = passPortalReader.GetPassword();
            }

            return true;
        }

        /// <summary>
        /// Reports no prompt when the connection carries an override value. Otherwise any of the
        /// three flags means a prompt. These flags are read from the resolver's stored credentials,
        /// not from the connection argument.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue)) return false;

            return credentialsConnection.PromptForPassword ||
                   credentialsConnection.PassPortalPromptForOrganizationPassphrase ||
                   credentialsConnection.PassPortalPromptWithPasswordList;
        }

        /// <summary>
        /// Expects exactly six pipe-separated fields: password id, user name, description, client
        /// id, client name and credential name. For example, "42|admin|Main|7|ClientA|Prod" sets
        /// PasswordID 42 and ClientID 7. A non-numeric id becomes -1 instead of failing, while any
        /// other field count leaves the connection untouched and returns false.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(credentialDynamicValue))
                return false;

            //This function only has to deal with its own connection, other types are implemented in their dedicated Credential Resolver.
            var dynamicValues = credentialDynamicValue.Split('|');

            if (dynamicValues.Length != 6)
                return false;

            var passPortalPasswordId = int.TryParse(dynamicValues[0], out var passwordId) ? passwordId : -1;
            var passPortalPasswordUserName = dynamicValues[1];
            var passPortalPasswordDescription = dynamicValues[2];
            var passPortalPasswordClientId = int.TryParse(dynamicValues[3], out var clientId) ? clientId : -1;
            var passPortalPasswordClientName = dynamicValues[4];
            var passPortalCredentialName = dynamicValues[5];

            credentialConnection.Credentials.PassPortalPasswordID = passPortalPasswordId;
            credentialConnection.Credentials.PassPortalPasswordUserName = passPortalPasswordUserName;
            credentialConnection.Credentials.PassPortalPasswordDescription = passPortalPasswordDescription;
            credentialConnection.Credentials.PassPortalPasswordClientID = passPortalPasswordClientId;
            credentialConnection.Credentials.PassPortalPasswordClientName = passPortalPasswordClientName;
            credentialConnection.Credentials.PassPortalPasswordCredentialName = passPortalCredentialName;

            // Both prompt flags are cleared so the injected entry is used without asking.
            credentialConnection.Credentials.PromptForCredential = false;
            credentialConnection.Credentials.PassPortalPromptWithPasswordList = false;

            return true;
        }
    }
}
