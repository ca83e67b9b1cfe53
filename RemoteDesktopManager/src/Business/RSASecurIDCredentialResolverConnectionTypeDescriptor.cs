using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A PIN joined with the one-time code the user types.
    /// </summary>
    public class RSASecurIDCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public RSASecurIDCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_RSASecurID, CredentialResolverConnectionType.RSASecurID, SvgNames.RSASecurID)
        {
        }

        public override CredentialCategory Category => CredentialCategory.Standard;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialRSASecurIDResolver(credentialsConnection);
        }
    }
}
