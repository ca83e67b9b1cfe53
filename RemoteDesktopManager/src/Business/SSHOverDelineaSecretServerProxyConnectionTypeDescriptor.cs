/*
 * Describes SSH connections made through a Delinea Secret Server proxy, a command-line type run
 * embedded with credentials support turned off. The host is kept as a single string in the
 * connection's Terminal settings, and the host, host-with-port and parameter getters all return
 * that string unchanged.
 */
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class SSHOverDelineaSecretServerProxyConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        /// <summary>
        /// GetDefaultPort returns port 22 for every connection.
        /// </summary>
        public const int SSHDefaultPort = 22;

        public SSHOverDelineaSecretServerProxyConnectionTypeDescriptor() : base(
            Properties.BusinessResources.ConnectionType_SSHOverDelineaSecretServerProxy,
            ConnectionType.SSHOverDelineaSecretServerProxy,
            SvgNames.SSHOverDelineaSecretServerProxy)
        {
            SupportCredentials = false;
            SupportEmbedded = true;
            SupportPreConnect = true;
            SupportLogCloseExternal = ConnectionLogCloseMode.Process;
            SupportNoCredentialLogon = true;
            SupportNetworkScan = true;
            ConnectionCategory = ConnectionCategory.CommandLine;
            SupportReconnectEmbedded = true;
            SupportBatchEdit = true;
            SupportSessionRecording = true;
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
            SupportExternal = false;
        }

        public override string[] Keywords
        {
            get
            {
                return new[] {"PUTTY", "SSH", "SHELL", "DELINEA", "SECRET", "SERVER"};
            }
        }

        public override int GetDefaultPort(Connection connection)
        {
            return SSHDefaultPort;
        }

        /// <summary>
        /// No null check is made here, so the connection must be non-null; SetHost, by contrast,
        /// ignores null.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            return connection.Terminal.Host;
        }

        public override string GetHostWithPort(Connection connection)
        {
            return GetHost(connection);
        }

        public override string GetParameter(Connection connection)
        {
            return GetHostWithPort(connection);
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
                return;
            connection.Terminal.Host = host;
        }

        /// <summary>
        /// No port is split off: the text is stored whole in Terminal.Host, so a port suffix comes
        /// back unchanged from GetHostWithPort.
        /// </summary>
        public override void SetHostWithPort(Connection connection, string host)
        {
            SetHost(connection, host);
        }
    }
}
