/*
 * Describes the Secret Server credential type, marked both deprecated and removed.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecretServerCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public SecretServerCredentialResolverConnectionTypeDescriptor()
            : base(BusinessResources.CredentialResolverConnectionType_SecretServer, CredentialResolverConnectionType.SecretServer, SvgNames.SecretServer)
        {
            // Both flags are set in the constructor, so every instance carries them.
            this.IsDeprecated = true;
            this.IsRemoved = true;
        }
    }
}
