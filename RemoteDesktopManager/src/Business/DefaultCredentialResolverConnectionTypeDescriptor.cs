using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Credentials stored in the entry itself.
    /// </summary>
    public class DefaultCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public DefaultCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_Default, CredentialResolverConnectionType.Default, SvgNames.Credentials)
        {
        }

        public override CredentialCategory Category => CredentialCategory.Standard;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialDefaultResolver(credentialsConnection);
        }
    }
}
