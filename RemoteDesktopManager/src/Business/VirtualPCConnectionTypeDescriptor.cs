using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provides dedicated parameters only available for Virtual PC. Do not use this class directly to override the default behavior, but instead use <see cref="ConnectionTypeDescriptor"/> class.
    /// </summary>
    public class VirtualPCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        /// <summary>
        /// Marked both deprecated and removed, so this type only carries its name, icon and type
        /// value.
        /// </summary>
        public VirtualPCConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_VirtualPC, ConnectionType.VirtualPC, SvgNames.VirtualPC)
        {
            IsDeprecated = true;
            IsRemoved = true;
        }
    }
}
