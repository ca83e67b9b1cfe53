using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry of a Hub vault.
    /// </summary>
    public class DaldevelHubCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public DaldevelHubCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_Hub, CredentialResolverConnectionType.Hub, SvgNames.Hub)
        {
        }

        public override CredentialCategory Category => CredentialCategory.Vault;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialDaldevelHubResolver(credentialsConnection);
        }
    }
}
