/*
 * Resolves an Azure service principal by copying its stored fields onto the resolver's generic
 * credential properties, with no lookup, prompt or license check. The resolver is built in
 * Automatic mode, and Execute returns false only when the mode is Disabled.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialAzureServicePrincipalResolver : CredentialResolver
    {
        public CredentialAzureServicePrincipalResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Automatic)
        {
        }


        /// <summary>
        /// Maps the principal onto the generic fields: tenant ID becomes UserName, client ID
        /// becomes Domain, and client secret becomes Password.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination,
            ConnectionEngine engine, CredentialResolveParameters? resolveParameters = null, OpenConnectionParameter? openConnectionParameters = null)
        {
            if (CredentialResolveMode == CredentialResolveMode.Disabled)
            {
                return false;
            }

            // The base step runs before the three fields are assigned, and its result is ignored.
            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;

            this.UserName = credentialsConnection.TenantID;
            this.Domain = credentialsConnection.ClientID;
            this.Password = credentialsConnection.ClientSecret;
            // No field is checked for empty, so an unset tenant, client ID or secret still yields
            // true.
            return true;
        }
    }
}
