using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A secret of a HashiCorp vault.
    /// </summary>
    public class HashiCorpVaultCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public HashiCorpVaultCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_HashiCorpVault, CredentialResolverConnectionType.HashiCorpVault, SvgNames.HashiCorpVault)
        {
        }

        public override CredentialCategory Category => CredentialCategory.Vault;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialHashiCorpVaultResolver(credentialsConnection);
        }
    }
}
