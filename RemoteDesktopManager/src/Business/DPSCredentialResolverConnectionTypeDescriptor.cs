using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry of the password server.
    /// </summary>
    public class DPSCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public DPSCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_DPS, CredentialResolverConnectionType.DPS, SvgNames.DPS)
        {
        }

        public override CredentialCategory Category => CredentialCategory.Vault;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialDPSResolver(credentialsConnection);
        }
    }
}
