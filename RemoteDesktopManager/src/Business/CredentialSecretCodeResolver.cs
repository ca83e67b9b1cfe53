/*
 * Resolves a secret code entry by copying its stored password into the resolver's Password after
 * the base Execute has run. UserName and Domain are not set here.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialSecretCodeResolver : CredentialResolver
    {
        public CredentialSecretCodeResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Interactive)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // Disabled mode returns false before the base resolver runs; every other mode
            // succeeds.
            if (this.CredentialResolveMode == CredentialResolveMode.Disabled)
            {
                return false;
            }

            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;

            this.Password = credentialsConnection.Password;
            
            return true;
        }
    }
}
