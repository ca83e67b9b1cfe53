/*
 * Resolves a connection's credentials from its parent connection in the data source. Execute finds
 * the owner's parent and prepares credentials on a copy of it. It then takes the user name,
 * domain, password, associated email, UPN and insecure flag from that copy into this resolver.
 * HasPromptForCredentials asks whether the parent's host type prompts for credentials. Both
 * methods return false when the owner has no parent.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialParentResolver : CredentialResolver
    {
        public CredentialParentResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.ConnectAs)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner,
            CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // Of the arguments, only owner is read; it locates the parent, and the destination and
            // parameter arguments do not change the result.
            Connection parent = EngineCurrencyManager.DataSourceEngine.FindParent(owner);

            if (parent == null)
            {
                return false;
            }

            // The override and preparation steps below act on the result of Copy, not on the
            // parent instance returned by FindParent.
            Connection parentButCloned = parent.Copy();

            if (!string.IsNullOrEmpty(parentButCloned.CredentialConnectionID))
            {
                CredentialTypeManager.PrepareCredentials(parentButCloned, parentButCloned.CredentialConnectionID, CredentialRepositoryDestination.Owning, null, this.CredentialResolveMode);
            }
            else
            {
                // With no credential connection ID on the parent, the in-memory override runs
                // first. CredentialConnectionID is then read again, so the value passed to
                // PrepareCredentials is the one present after the override.
                ConnectionOverrideManager.ApplyOverride(parentButCloned, OverrideMode.OnlyInMemory, true);
                CredentialTypeManager.PrepareCredentials(parentButCloned, parentButCloned.CredentialConnectionID, CredentialRepositoryDestination.Owning, null, this.CredentialResolveMode);
            }


            this.UserName = ConnectionManager.ExtractUserName(parentButCloned, false);
            this.Domain = ConnectionManager.ExtractDomain(parentButCloned, false);
            // Password extraction uses the Attach mode, not the ConnectAs mode this resolver was
            // constructed with.
            this.Password = ConnectionManager.ExtractPassword(parentButCloned, CredentialResolveMode.Attach);

            this.AssociatedEmail = parentButCloned.MetaInformation.AssociatedEmail;
            this.UPN = parentButCloned.MetaInformation.UPN;
            this.CanUseInsecure = parentButCloned.Credentials.CanUseInsecure;

            return true;
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            Connection parent = EngineCurrencyManager.DataSourceEngine.FindParent(connection);

            if (parent == null)
            {
                return false;
            }

            return ConnectionTypeManager.GetHostHasPromptForCredentials(parent);
        } 

    }
}
