using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes gateway entries; the front end registers only settings editors for it (the RDP gateway VPN settings
    /// embed one). The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class GatewayConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public GatewayConnectionTypeDescriptor() : base(nameof(ConnectionType.Gateway), ConnectionType.Gateway, SvgNames.Gateway)
        {
        }

        /// <summary>
        /// The gateway host typed on the kind's page, kept in its RDP settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.RDP.GatewayHostname;

        public override void SetHost(Connection connection, string host) => connection.RDP.GatewayHostname = host;
    }
}
