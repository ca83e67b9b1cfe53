using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Adds nothing beyond the family contact's name, type and icon passed to the base.
    /// </summary>
    public class ContactTypeFamilyDescriptor : ContactTypeDescriptor
    {
        public ContactTypeFamilyDescriptor() : base(BusinessResources.ContactConnectionType_Familly, ContactConnectionType.Familly, SvgNames.Family)
        {
        }
    }
}
