/*
 * Resolves credentials for an entry by taking them from the entry's parent in the data source.
 * Execute finds that parent, prepares credentials on a copy of it, and then reads the user name,
 * domain, password, email, UPN and insecure flag from that copy into the resolver's properties.
 * HasPromptForCredentials asks the same parent whether its host prompts for credentials.
 */
using Daldevel.RemoteDesktopManager.DataSource.DataProvider;
using Daldevel.RemoteDesktopManager.Managers;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialParentResolver : CredentialResolver
    {
        /// <summary>
        /// The resolve mode is fixed to DontResolve, and both PrepareCredentials calls in Execute
        /// receive it.
        /// </summary>
        public CredentialParentResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.DontResolve)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination,  ConnectionEngine engine,  CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
			var root = EngineCurrencyManager.DataSourceEngine.FindParent(owner);
			if (root == null)
			{
				return false;
			}

			// Credentials are prepared on the result of Copy rather than on the parent returned by
			// FindParent.
			var copyRoot = root.Copy();

			if (!string.IsNullOrEmpty(copyRoot.CredentialConnectionID))
			{
				CredentialTypeManager.PrepareCredentials(copyRoot, copyRoot.CredentialConnectionID, CredentialRepositoryDestination.ConnectionCredential, null, CredentialResolveMode);
			}
			else
			{
				// With no linked credential entry, credential overrides are applied first, and
				// CredentialConnectionID is read again afterwards for the PrepareCredentials call
				// below.
				ConnectionOverrideManager.ApplyOverride(copyRoot, OverrideMode.Credentials, true);
				CredentialTypeManager.PrepareCredentials(copyRoot, copyRoot.CredentialConnectionID, CredentialRepositoryDestination.ConnectionCredential, null, CredentialResolveMode);
			}

			UserName = ConnectionManager.ExtractUserName(copyRoot);
            Domain = ConnectionManager.ExtractDomain(copyRoot);
            // Password extraction passes the default CredentialResolveMode here, not the
            // resolver's own mode.
            Password = ConnectionManager.ExtractPassword(copyRoot, default(CredentialResolveMode), false);
            AssociatedEmail = copyRoot.MetaInformation.AssociatedEmail;
            UPN = copyRoot.MetaInformation.UPN;
			CanUseInsecure = copyRoot.Credentials.CanUseInsecure;
			return true;
		}

        public override bool HasPromptForCredentials(Connection connection)
        {
            var root = EngineCurrencyManager.DataSourceEngine.FindParent(connection);

            if (root == null)
                return false;

            return ConnectionTypeManager.GetHostHasPromptForCredentials(root);
        }
    }
}
