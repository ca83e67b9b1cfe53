/*
 * Resolves a login and password through TeamPassService when a connection opens. Execute first
 * chooses the API key. It takes the key from the user's account settings when the entry asks for a
 * personal credential and policy allows it, and otherwise from the entry. It then either shows a
 * selection dialog or fetches the stored account ID directly. InjectDynamicValue stores an
 * injected account ID and clears the list flag, which sends the next Execute down the direct
 * fetch.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialTeamPassResolver : CredentialResolver
    {
        public CredentialTeamPassResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Interactive)
        {
        }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            // Clearing the list flag makes Execute fetch the stored account ID instead of
            // prompting.
            credentialConnection.TeamPassAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (CredentialResolveMode == CredentialResolveMode.None)
                return false;

            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;

            string apiKey;

            if (credentialsConnection.TeamPassUsePersonalCredential && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var myAccountSetting = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.TeamPassSaveLocation, engine);

                // After the settings dialog, the settings are fetched again so the key entered there
                // is used.
                if (string.IsNullOrEmpty(myAccountSetting.TeamPassApiKey))
                {
                    // The settings dialog may only be shown in an interactive resolve, so other
                    // modes return false. Closing the dialog without confirming cancels the
                    // connection.
                    if (CredentialResolveMode != CredentialResolveMode.Interactive)
                        return false;

                    if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.TeamPass, engine))
                    {
                        throw new UserCancelConnectionException();
                    }

                    myAccountSetting = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.TeamPassSaveLocation, engine);
                }

                apiKey = myAccountSetting.TeamPassApiKey;
            }
            else
            {
                apiKey = credentialsConnection.TeamPassApiKey;
            }

            if (credentialsConnection.TeamPassAlwaysPromptWithList)
            {
                // The selection dialog needs a user, so outside Interactive mode this returns
                // false. The dialog gets the host, the chosen key, the username and whether the
                // key is personal.
                if (CredentialResolveMode != CredentialResolveMode.Interactive)
                    return false;

                var result = UIService.ShowTeamPassCredentialsSelection(credentialsConnection.TeamPassHost, apiKey, credentialsConnection.TeamPassUsername, credentialsConnection.TeamPassUsePersonalCredential);
                // A cancelled selection cancels the connection.
                if (!result.Cancel)
                {
                    UserName = result.Login;
                    Password = result.Password;
                }
                else
                {
                    throw new UserCancelConnectionException();
                }
            }
            else
            {
                // The item comes back as a grid, and only its first row is read: column 0 is the
                // login and column 1 the password.
                var account = TeamPassService.GetItem(credentialsConnection.TeamPassHost, apiKey, credentialsConnection.TeamPassAccountID);
                UserName = account[0, 0];
                Password = account[0, 1];
            }

            return true;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var id = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(id))
                return false;

            // The injected value replaces the stored account ID as is, with no parsing.
            credentialConnection.Credentials.TeamPassAccountID = id;

            //Since we are already injecting the entry id, we should not prompt for entry.
            credentialConnection.Credentials.TeamPassAlwaysPromptWithList = false;

            return true;
        }
    }
}
