using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Adds nothing beyond the support contact's name, type and icon passed to the base.
    /// </summary>
    public class ContactTypeSupportDescriptor : ContactTypeDescriptor
    {
        public ContactTypeSupportDescriptor() : base(BusinessResources.ContactConnectionType_Support, ContactConnectionType.Support, SvgNames.Support)
        {
        }
    }
}
