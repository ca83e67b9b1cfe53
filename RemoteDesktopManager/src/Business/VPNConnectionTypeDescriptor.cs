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

        /// <summary>
        /// The host as the entry's VPN type keeps it (a native SSH tunnel's in its terminal settings).
        /// </summary>
        public override string GetHost(Connection connection) => connection == null ? null : VPNManager.Find(connection.VPN.Application, connection.VPN.ApplicationSubType)?.GetHost(connection);

        public override void SetHost(Connection connection, string host) => VPNManager.Find(connection.VPN.Application, connection.VPN.ApplicationSubType)?.SetHost(connection, host);
    }
}
