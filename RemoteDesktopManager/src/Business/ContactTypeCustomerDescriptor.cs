using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Adds nothing beyond the customer contact's name, type and icon passed to the base.
    /// </summary>
    public class ContactTypeCustomerDescriptor : ContactTypeDescriptor
    {
        public ContactTypeCustomerDescriptor() : base(BusinessResources.ContactConnectionType_Customer, ContactConnectionType.Customer, SvgNames.Customer)
        {
        }
    }
}
