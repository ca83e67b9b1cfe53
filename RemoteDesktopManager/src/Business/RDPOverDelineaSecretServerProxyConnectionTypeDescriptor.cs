/*
 * Describes RDP connections made through a Delinea Secret Server proxy. The constructor sets the
 * supported features with credentials support turned off, and the host is kept in the connection's
 * Url. The host getters trim any port from Url while GetParameter returns the full Url, and open
 * sessions are found by scanning xfreerdp processes.
 */
using System.Diagnostics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class RDPOverDelineaSecretServerProxyConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public static int DefaultPort
        {
            get { return 3389; }
        }

        public RDPOverDelineaSecretServerProxyConnectionTypeDescriptor() : base(
            Properties.BusinessResources.ConnectionType_RDPOverDelineaSecretServerProxy,
            ConnectionType.RDPOverDelineaSecretServerProxy, SvgNames.RDPOverDelineaSecretServerProxy)
        {
            SupportCredentials = false;
            SupportAfterDisconnectEvent = true;
            SupportConsole = true;
            SupportLogoff = true;
            SupportNoConsole = true;
            SupportEmbedded = true;
            SupportExternal = true;
            SupportFullscreen = true;
            SupportNoCredentialLogon = true;
            SupportBatchEdit = true;
            SupportConnectionOverrides = true;
            SupportReconnectEmbedded = true;
            SupportLogCloseExternal = ConnectionLogCloseMode.Process;
            SupportBuiltIn = true;
            SupportNetworkScan = true;
            SupportSessionRecording = true;
            SupportKeepTabOpenedOnDisconnect = true;
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override string[] Keywords
        {
            get { return new[] {"RDP", "DELINEA", "SECRET", "SERVER"}; }
        }

        public override int GetDefaultPort(Connection connection)
        {
            return DefaultPort;
        }

        /// <summary>
        /// A null connection gives an empty string rather than null; otherwise the port suffix is
        /// trimmed from Url.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            if (connection == null)
                return string.Empty;
            return ConnectionBusinessHelper.TrimPort(connection.Url);
        }

        /// <summary>
        /// This delegates to GetHost, so the result is the trimmed host and not Url with its port.
        /// </summary>
        public override string GetHostWithPort(Connection connection)
        {
            return GetHost(connection);
        }

        /// <summary>
        /// Open connections are detected from running processes named xfreerdp, each using the
        /// default small and large images; a cached process array may be passed through.
        /// </summary>
        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            return GetOpenedConnectionsFromProcess("xfreerdp", processesCached,
                (t, s) => ImageManager.GetDefaultSmallImage(t, s),
                (t, s) => ImageManager.GetDefaultLargeImage(t, s));
        }

        /// <summary>
        /// Url is returned untrimmed, so any port given in it is kept.
        /// </summary>
        public override string GetParameter(Connection connection)
        {
            return connection.Url;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
                return;
            connection.Url = host;
        }

        /// <summary>
        /// Host and host-with-port are stored the same way: the whole text goes into Url, port
        /// included.
        /// </summary>
        public override void SetHostWithPort(Connection connection, string host)
        {
            SetHost(connection, host);
        }
    }
}
