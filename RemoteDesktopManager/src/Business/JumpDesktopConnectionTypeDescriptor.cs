using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provides dedicated parameters only available for Jump Desktop. Do not use this class directly to override the default behavior, but instead use <see cref="ConnectionTypeDescriptor"/> class.
    /// </summary>
    public class JumpDesktopConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        /// <summary>
        /// Marked both deprecated and removed; only the name, type value and icon are kept.
        /// </summary>
        public JumpDesktopConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_JumpDesktop, ConnectionType.JumpDesktop, SvgNames.JumpDesktop)
        {
            IsDeprecated = true;
            IsRemoved = true;
        }
    }
}
