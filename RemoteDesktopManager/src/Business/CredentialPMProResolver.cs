/*
 * Resolves a username and password for a connection through PMProService and stores them on the
 * base resolver's UserName, Domain and Password properties. Execute first obtains an access token,
 * either from the token array in user settings or by resolving the connection's stored token
 * locally. It writes that token back onto the credentials, optionally lets the user choose an
 * entry, and then fetches the account name and password. InjectDynamicValue can fill the resource
 * and account IDs beforehand and turn prompting off, which HasPromptForCredentials then reflects.
 * Steps that need a dialog go ahead only in Business mode; in any other mode they return false.
 */
using RemoteDesktopManager.AddOn;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPMProResolver : CredentialResolver
    {
        /// <summary>
        /// The mode defaults to Business, so this resolver may show selection dialogs unless the
        /// mode is changed after construction.
        /// </summary>
        public CredentialPMProResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Business)
        {

        }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
                return;

            credentialConnection.PromptForCredential = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // Never mode stops here, before the base call records the engine and the analytics
            // event.
            if (CredentialResolveMode == CredentialResolveMode.Never)
                return false;
            
            // The base call sets CurrentResolverEngine and logs an analytics event; its return
            // value is not used.
            base.Execute(credConnection, owner, destination, engine, resolveParameters, null);

            CredentialsConnection credentialsConnection = credConnection.Credentials;
            
            string accessToken;

            // With the app-settings source, the token comes from user settings: a single stored
            // token is used directly, several require the user to pick an account, and none makes
            // the resolve fail.
            if (credentialsConnection.HostCredentialSource == CredentialHostResolvingSource.ConnectionPMProCredentialsAppSettings)
            {
                var pmProTokenCollection = DataSourceService.UserSettings.PMProTokenArray;

                if (pmProTokenCollection.Length == 1)
                    accessToken = pmProTokenCollection[0].Token;
                else if (pmProTokenCollection.Length > 1)
                {
                    // Choosing among several accounts needs a dialog, so only Business mode
                    // proceeds; for example, Silent mode with two stored tokens returns false.
                    if (CredentialResolveMode != CredentialResolveMode.Business)
                        return false;

                    var selectedAccount = UIService.ShowSelectPMProAccount();

                    if (selectedAccount == null)
                        return false;

                    accessToken = selectedAccount.Token;
                }
                else
                    return false;
            }
            else
                accessToken = PMProService.ResolveLocalToken(credentialsConnection.PMProAuthToken);
            
            // A null token from either branch ends the resolve before any credential lookups.
            if (accessToken == null)
                return false;

            // The resolved token is stored on the credentials object, which is what the later
            // PMProService calls receive.
            credentialsConnection.PMProAuthToken = accessToken;

            // Prompting replaces the stored resource and account with the user's choice.
            // Cancelling aborts the whole connection by exception instead of returning false.
            if (credentialsConnection.PromptForCredential)
            {
                if (CredentialResolveMode != CredentialResolveMode.Business)
                    return false;

                var selectEntry = UIService.ShowSelectPMProEntry(credentialsConnection);
                if (selectEntry.Canceled)
                    throw new UserCancelConnectionException();
                
                credentialsConnection.PMProResourceName = selectEntry.ResourceName;
                credentialsConnection.PMProResourceID = selectEntry.ResourceID;
                credentialsConnection.PMProAccountName = selectEntry.AccountName;
                credentialsConnection.PMProAccountID = selectEntry.AccountID;
            }

            // A null or empty result from either lookup makes the resolve fail; on success, Domain
            // is always cleared.
            var username = PMProService.GetAccountName(credentialsConnection);

            if (string.IsNullOrEmpty(username))
                return false;

            var password = PMProService.GetPassword(credentialsConnection);

            if (string.IsNullOrEmpty(password))
                return false;

            UserName = username;
            Domain = string.Empty;
            Password = password;

            return true;
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A non-empty dynamic value means InjectDynamicValue supplies the entry, so no prompt
            // is reported.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;

            // This reads the credentials passed to the constructor, not the connection argument.
            return credentialsConnection.PromptForCredential;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var dynamicValue = GetCredentialDynamicValue(owner, destination);

            if (string.IsNullOrEmpty(dynamicValue) || string.IsNullOrWhiteSpace(dynamicValue))
                return false;

            // The value must contain exactly one dot. For example, "r1.a7" gives resource ID "r1"
            // and account ID "a7", while "r1" or "r1.a7.x" returns false.
            var split = dynamicValue.Split('.');
            if (split.Length != 2)
                return false;

            credentialConnection.Credentials.PMProResourceID = dynamicValue.Split('.')[0];
            credentialConnection.Credentials.PMProAccountID = dynamicValue.Split('.')[1];
            // With prompting off, Execute skips the entry dialog.
            credentialConnection.Credentials.PromptForCredential = false;

            return true;
        }
    }
}
