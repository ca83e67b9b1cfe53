using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Adds nothing beyond the company contact's name, type and icon passed to the base.
    /// </summary>
    public class ContactTypeCompanyDescriptor : ContactTypeDescriptor
    {
        public ContactTypeCompanyDescriptor() : base(BusinessResources.ContactConnectionType_Company, ContactConnectionType.Company, SvgNames.Company)
        {
        }
    }
}
