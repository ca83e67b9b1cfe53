using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes VPN entries. The front end registers an external connector for it.
    /// </summary>
    public class VPNConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public VPNConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_VPN, ConnectionType.VPN, SvgNames.VPN)
        {
            SupportExternal = true;
        }
    }
}
