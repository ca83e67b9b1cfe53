using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A secret of a Zoho Vault.
    /// </summary>
    public class ZohoVaultCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public ZohoVaultCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_ZohoVault, CredentialResolverConnectionType.ZohoPassword, SvgNames.ZohoVault)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialZohoVaultResolver(credentialsConnection);
        }
    }
}
