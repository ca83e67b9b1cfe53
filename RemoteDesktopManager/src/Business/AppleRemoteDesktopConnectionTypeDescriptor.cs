using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes Apple Remote Desktop entries. The front end registers both an embedded and an external connector
    /// and a settings editor for it.
    /// </summary>
    public class AppleRemoteDesktopConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public AppleRemoteDesktopConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_AppleRemoteDesktop, ConnectionType.AppleRemoteDesktop, SvgNames.AppleRemoteDesktop)
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its VNC settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.VNC.Host;

        public override void SetHost(Connection connection, string host) => connection.VNC.Host = host;
    }
}
