/*
 * Resolves a connection's credentials from the Apple keychain. The entry's CredentialManagerEntry
 * key is passed to CredentialService.Read, and the username and password it returns are copied
 * onto the resolver's UserName and Password. The resolver is built in Automatic mode and returns
 * false only when disabled or when the read fails.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialAppleKeychainResolver : CredentialResolver
    {
        public CredentialAppleKeychainResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Automatic)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, 
            ConnectionEngine engine, CredentialResolveParameters? resolveParameters = null, OpenConnectionParameter? openConnectionParameters = null)
        {
            // Disabled mode returns before base.Execute, so the base step never runs.
            if (CredentialResolveMode == CredentialResolveMode.Disabled) return false;

            // The base step runs before the keychain read, and its result is ignored.
            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;
            // A failed keychain read shows a warning and returns false rather than opening with
            // blank credentials.
            if (CredentialService.Read(credentialsConnection.CredentialManagerEntry, out var username, out var password))
            {
                // Both values are assigned only on a successful read.
                UserName = username;
                Password = password;
            }
            else
            {
                UIService.ShowWarningMessage(MsgResources.UnableToFindTheEntryInAppleKeychain);
                return false;
            }

            return true;
        }
    }
}
