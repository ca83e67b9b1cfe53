using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Remote desktop (RDP) entries. They open embedded or in the outside client, as
    /// the RDP connector descriptor decides per entry.
    /// </summary>
    public class RDPConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public const int DefaultPort = 3389;

        public RDPConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_RDPConfigured, ConnectionType.RDPConfigured, SvgNames.RDP)
        {
            ConnectionCategory = ConnectionCategory.RemoteConnection;
            SupportEmbedded = true;
        }

        public override int GetDefaultPort(Connection connection)
        {
            return DefaultPort;
        }

        /// <summary>
        /// The entry's password is the RDP part's, where the entry's credential updates write it.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default) => connection?.RDP.Password ?? string.Empty;

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.RDP.Password = password;
            return true;
        }
    }
}
