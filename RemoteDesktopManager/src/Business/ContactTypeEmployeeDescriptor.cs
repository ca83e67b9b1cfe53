using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Adds nothing beyond the employee contact's name, type and icon passed to the base.
    /// </summary>
    public class ContactTypeEmployeeDescriptor : ContactTypeDescriptor
    {
        public ContactTypeEmployeeDescriptor() : base(BusinessResources.ContactConnectionType_Employee, ContactConnectionType.Employee, SvgNames.Employee)
        {
        }
    }
}
