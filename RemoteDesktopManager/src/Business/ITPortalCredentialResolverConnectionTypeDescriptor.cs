using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A credential of the IT portal.
    /// </summary>
    public class ITPortalCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        public ITPortalCredentialResolverConnectionTypeDescriptor() :
            base(BusinessResources.CredentialResolverConnectionType_ITPortal, CredentialResolverConnectionType.ITPortal, SvgNames.ITPortal)
        {
        }

        public override CredentialCategory Category => CredentialCategory.PasswordManager;
    }
}
