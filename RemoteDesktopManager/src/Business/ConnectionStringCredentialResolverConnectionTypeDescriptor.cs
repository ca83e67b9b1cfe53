using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Credentials read from the entry's connection string.
    /// </summary>
    public class ConnectionStringCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public ConnectionStringCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_ConnectionString, CredentialResolverConnectionType.ConnectionString, SvgNames.Database)
        {
        }

        public override CredentialCategory Category => CredentialCategory.Standard;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialConnectionStringResolver(credentialsConnection);
        }
    }
}
