/*
 * Resolver for entries with no credential source: Execute succeeds without setting any value and
 * without reading the mode, and HasPromptForCredentials always reports that no prompt is needed.
 */
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialNoneResolver : CredentialResolver
    {
        public CredentialNoneResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.All)
        { }
        

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null,
            OpenConnectionParameter openConnectionParameters = null)
        {
            // With None credential resolver, there's never dynamic creds , so it doesn't matter what CredentialResolveMode is
            return true;
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            return false ;
        }

    }
}
