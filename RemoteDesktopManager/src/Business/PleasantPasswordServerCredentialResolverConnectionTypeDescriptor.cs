using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry of a Pleasant Password Server.
    /// </summary>
    public class PleasantPasswordServerCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public PleasantPasswordServerCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_PleasantPasswordServer, CredentialResolverConnectionType.PleasantPasswordServer, SvgNames.PleasantPasswordServer)
        {
        }

        public override CredentialCategory Category => CredentialCategory.Vault;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialPleasantPasswordServerResolver(credentialsConnection);
        }
    }
}
