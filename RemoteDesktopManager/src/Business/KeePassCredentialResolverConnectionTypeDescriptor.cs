using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry of a KeePass database.
    /// </summary>
    public class KeePassCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public KeePassCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_KeePass, CredentialResolverConnectionType.KeePass, SvgNames.Keepass)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;

        public override CredentialResolver CreateResolver(CredentialsConnection credentialsConnection)
        {
            return new CredentialKeePassResolver(credentialsConnection);
        }
    }
}
