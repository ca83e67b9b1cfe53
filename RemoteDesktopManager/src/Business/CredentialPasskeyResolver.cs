/*
 * Passkey resolver with no lookup of its own: Execute returns false when the mode is None, and
 * otherwise runs the base resolver and reports success.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPasskeyResolver : CredentialResolver
    {
        public CredentialPasskeyResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ConnectionOpen)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (CredentialResolveMode == CredentialResolveMode.None)
                return false;

            // The base result is not used; true is returned whenever the mode is not None.
            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            return true;
        }
    }
}
