/*
 * Registers the Site contact connection type with its resource label and SVG icon through the base
 * descriptor.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ContactTypeSiteDescriptor : ContactTypeDescriptor
    {
        public ContactTypeSiteDescriptor() : base(BusinessResources.ContactConnectionType_Site, ContactConnectionType.Site, SvgNames.Site)
        {
        }
    }
}
