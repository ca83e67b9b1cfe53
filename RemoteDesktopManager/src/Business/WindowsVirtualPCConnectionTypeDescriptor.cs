/*
 * Describes a connection type marked both deprecated and removed. It keeps only its name, type
 * value and icon, with no settings or overrides of its own.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class WindowsVirtualPCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public WindowsVirtualPCConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_WindowsVirtualPC, ConnectionType.WindowsVirtualPC, SvgNames.WindowsVirtualPC)
        {
            this.IsDeprecated = true;
            this.IsRemoved = true;
        }
    }
}
