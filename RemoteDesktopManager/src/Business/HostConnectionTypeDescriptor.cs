using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes host entries. The front end registers an external connector and a settings editor for it. The tree
    /// has no display name for it, so the name is the type's.
    /// </summary>
    public class HostConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public HostConnectionTypeDescriptor() : base(nameof(ConnectionType.Host), ConnectionType.Host, SvgNames.Host)
        {
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its HostDetails settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.HostDetails.Host;

        public override void SetHost(Connection connection, string host) => connection.HostDetails.Host = host;
    }
}
