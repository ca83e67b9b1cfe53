using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Adds nothing beyond the supplier contact's name, type and icon passed to the base.
    /// </summary>
    public class ContactTypeSupplierDescriptor : ContactTypeDescriptor
    {
        public ContactTypeSupplierDescriptor() : base(BusinessResources.ContactConnectionType_Supplier, ContactConnectionType.Supplier, SvgNames.Supplier)
        {
        }
    }
}
