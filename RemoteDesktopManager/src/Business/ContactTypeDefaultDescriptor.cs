using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Adds nothing beyond the default contact's name, type and icon passed to the base.
    /// </summary>
    public class ContactTypeDefaultDescriptor : ContactTypeDescriptor
    {
        public ContactTypeDefaultDescriptor() : base(BusinessResources.ContactConnectionType_Default, ContactConnectionType.Default, SvgNames.Contact)
        {
        }
    }
}
