/*
 * Describes the deprecated Intel AMT entry type, which is embedded and built in and keeps its
 * settings on connection.Intel. Host and port are held apart: SetHost strips any port from the
 * stored host. When reading, an explicit Port above zero takes precedence over a port written in
 * the host text. Host repository support is read from HostTypeManager once, when the descriptor is
 * built.
 */
using static Daldevel.RemoteDesktopManager.Business.Repository;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class IntelAMTConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public IntelAMTConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_IntelAMT, ConnectionType.IntelAMT, SvgNames.IntelAMT)
        {
            this.SupportAfterDisconnectEvent = true;
            this.SupportExternal = false;
            this.SupportEmbedded = true;
            this.SupportBuiltIn = true;
            this.SupportConnectionOverrides = false;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
            this.IsDeprecated = true;
        }

        /// <summary>
        /// Adds VPRO as an extra search keyword for this type.
        /// </summary>
        public override string[] Keywords => new[] { "VPRO" };

        public override string GetHost(Connection connection)
        {
            return connection.Intel.Host.TrimPort();
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Auto)
        {
            return connection.Intel.Password;
        }

        /// <summary>
        /// An explicit Port above zero wins, so Port 16993 returns 16993 whatever the host text
        /// says. With Port 0 the port comes from the host text through ExtractPort, called with -1.
        /// </summary>
        public override int GetHostPort(Connection connection)
        {
            if (connection.Intel.Port > 0) return connection.Intel.Port;
            return connection.Intel.Host.ExtractPort(-1);
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.Intel.Username;
        }

        /// <summary>
        /// With Host "amt01" and Port 16992 this gives "amt01:16992"; with Port 0 or below, the
        /// stored host is returned unchanged.
        /// </summary>
        public override string GetHostWithPort(Connection connection)
        {
            if (connection.Intel.Port > 0)
                return connection.Intel.Host + ":" + connection.Intel.Port;
            return connection.Intel.Host;
        }

        /// <summary>
        /// Matches on the connection type alone, so any subtype, including null, is accepted.
        /// </summary>
        public override bool IsOfType(ConnectionType connectionType, string connectionSubType)
        {
            return this.ConnectionType == connectionType;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null) return;
            connection.Intel.Host = host.TrimPort();
        }


        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null) return false;
            connection.Intel.Password = password;
            return true;
        }

        /// <summary>
        /// The rebuilt host goes through SetHost, which applies TrimPort again before storing it.
        /// The port itself is then kept in Intel.Port.
        /// </summary>
        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null) return;
            this.SetHost(connection, connection.Intel.Host.TrimPort().BuildHost(port));
            connection.Intel.Port = port;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            if (connection == null) return;
            connection.Intel.Username = userName;
        }

        /// <summary>
        /// Unlike SetHost, this stores the text as given without trimming a port.
        /// </summary>
        public override void SetHostWithPort(Connection connection, string host)
        {
            if (connection == null) return;
            connection.Intel.Host = host;
        }
    }
}
