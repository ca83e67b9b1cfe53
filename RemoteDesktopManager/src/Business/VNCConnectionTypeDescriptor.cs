using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes VNC entries. The front end registers both an embedded and an external connector and a settings
    /// editor for it.
    /// </summary>
    public class VNCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public VNCConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_VNC, ConnectionType.VNC, SvgNames.VNC)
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
