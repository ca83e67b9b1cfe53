/*
 * Describes the telnet terminal connection type. Like the SSH descriptor, it keeps host, port,
 * user name and password on connection.Terminal, but it has no private-key handling and no
 * password setter. Getters need a non-null connection, while setters return on null.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativeTelnetConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public const int TelnetDefaultPort = 23;

        /// <summary>
        /// Support flags not set here keep the base defaults; unlike the SSH descriptor,
        /// SupportExternal and the private-key flags are left alone.
        /// </summary>
        public NativeTelnetConnectionTypeDescriptor() : base("TelnetTerminal", ConnectionType.Telnet, ImageResources.SessionTelnetTerminalSmall, ImageResources.SessionTelnetTerminalLarge)
        {
            this.SupportEmbedded = true;
            this.SupportPreConnect = true;
            this.SupportLogCloseExternal = global::RemoteDesktopManager.AddOn.ConnectionLogCloseMode.OnClose;
            this.SupportPing = true;
            this.IsGeneral = true;
        }

        public override string[] Keywords
        {
            // Builds a new array on each read, with no SSH keyword.
            get { return new string[] { "Keyword_Tool", "Keyword_Terminal" }; }
        }

        public override string GetHost(Connection connection)
        {
            return connection.Terminal.Host;
        }

        public override int GetHostPort(Connection connection)
        {
            return connection.Terminal.HostPort;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default)
        {
            return connection.Terminal.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.Terminal.Username;
        }

        public override string GetHostWithPort(Connection connection)
        {
            int port = this.GetHostPort(connection);
            // A port of zero or less drops the suffix: host "router" with port 23 gives
            // "router:23", and with port 0 just "router".
            string strPort = port > 0 ? ":" + port : string.Empty;
            return this.GetHost(connection) + strPort;
        }

        public override string GetParameter(Connection connection)
        {
            return this.GetHostWithPort(connection);
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }
            connection.Terminal.Host = host;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
            {
                return;
            }

            // Negative ports are ignored; zero is stored and later left out of GetHostWithPort.
            if (port < 0)
            {
                return;
            }

            connection.Terminal.HostPort = port;
        }

        public override void SetHostUserName(Connection connection, string username)
        {
            if (connection == null)
            {
                return;
            }
            connection.Terminal.Username = username;
        }

        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            // As with SSH, only the descriptor is passed to the factory; the connection and mode
            // are not forwarded.
            return connectorFactory.ConnectorForConnectionTypeDescriptor(this, true, null);
        }
    }
}
