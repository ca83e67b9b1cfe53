using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An item of a 1Password vault.
    /// </summary>
    public class OnePasswordCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public OnePasswordCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_OnePassword, CredentialResolverConnectionType.OnePassword, SvgNames.OnePassword)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialOnePasswordResolver(credentialsConnection);
        }
    }
}
