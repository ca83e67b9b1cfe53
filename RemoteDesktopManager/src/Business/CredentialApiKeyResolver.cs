/*
 * Resolves a credential entry that holds an API ID and key by running the base resolver and then
 * copying the ID into UserName and the key into Password. A disabled resolver returns false and
 * leaves both unset.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialApiKeyResolver : CredentialResolver
    {
        public CredentialApiKeyResolver(CredentialsConnection credentialsConnection) :
            base(credentialsConnection, CredentialResolveMode.Automatic)
        {
        }


        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination,
            ConnectionEngine engine, CredentialResolveParameters? resolveParameters = null, OpenConnectionParameter? openConnectionParameters = null)
        {
            if (CredentialResolveMode == CredentialResolveMode.Disabled) return false;
            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;

            // The API ID goes into the user name slot and the key into the password slot, with no
            // lookup or prompt.
            UserName = credentialsConnection.APIID;
            Password = credentialsConnection.APIKey;
            return true;
        }
    }
}
