/*
 * Describes the domain admin PAM credential type, giving the base class its resource display name,
 * the WindowsDomainAdmin connection type and the user admin icon name.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DomainAdminPamDescriptor : PamTypeDescriptor
    {
        public DomainAdminPamDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.PamCredentialType_DomainAdmin
                                                , PamConnectionType.WindowsDomainAdmin
                                                , Managers.SvgNames.UserAdmin)
        {
        }
    }
}
