using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes Hyper-V entries (ConnectionType.HyperV); HyperVConsoleConnectionConnectorDescriptor is its
    /// connector part. The front end registers both an embedded and an external connector and a settings editor for
    /// it. The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class HyperVConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public HyperVConsoleConnectionTypeDescriptor() : base(nameof(ConnectionType.HyperV), ConnectionType.HyperV, SvgNames.HyperV)
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its HyperV settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.HyperV.Host;

        public override void SetHost(Connection connection, string host) => connection.HyperV.Host = host;

        /// <summary>
        /// A remote desktop entry to the Hyper-V host, with the entry's credentials; null when the
        /// entry names no host.
        /// </summary>
        public override Connection GetParentHypervisorHost(Connection connection)
        {
            var hyperV = connection?.HyperV;
            if (string.IsNullOrEmpty(hyperV?.Host))
            {
                return null;
            }

            var host = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, true);
            host.Name = hyperV.Host;
            host.Url = hyperV.Host;
            host.RDP.UserName = hyperV.UserName;
            host.RDP.Domain = hyperV.Domain;
            host.RDP.Password = hyperV.Password;
            return host;
        }
    }
}
