using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An API ID and key pair stored in the entry.
    /// </summary>
    public class ApiKeyCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public ApiKeyCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_ApiKey, CredentialResolverConnectionType.ApiKey, SvgNames.ApiKey)
        {
        }

        public override CredentialCategory Category => CredentialCategory.Standard;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialApiKeyResolver(credentialsConnection);
        }
    }
}
