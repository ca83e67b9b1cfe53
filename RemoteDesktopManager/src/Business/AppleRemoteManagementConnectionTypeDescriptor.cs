/*
 * Describes the Apple Remote Management connection type: the constructor sets the capability
 * flags, and the overrides map the generic host, port, user name and password accessors onto the
 * connection's AppleRemoteManagement settings. The host is kept as one string that may carry a
 * port suffix. Reads either strip that suffix through ConnectionBusinessHelper or return the raw
 * string. A positive Port property takes precedence over the suffix when the port is resolved.
 */
using Daldevel.Platform;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class AppleRemoteManagementConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public AppleRemoteManagementConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_AppleRemoteManagement, ConnectionType.AppleRemoteManagement, SvgNames.AppleRemoteManagement)
        {
            SupportAfterDisconnectEvent = true;
            SupportExternal = false;
            SupportEmbedded = true;
            SupportBatchEdit = true;
            SupportLogCloseExternal = ConnectionLogCloseMode.Always;
            SupportBuiltIn = true;
            SupportConnectionOverrides = true;
            SupportCredentialRepository = true;
            SupportCredentials = true;
            ConnectionCategory = ConnectionCategory.Infrastructure;
            SupportKeepTabOpenedOnDisconnect = true;
            // This reads HostTypeManager.IsRepositorySupported once, when the descriptor is
            // constructed.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        /// <summary>
        /// GetDefaultPort returns this value for every connection and never looks at the
        /// connection's own settings.
        /// </summary>
        public static int DefaultPort => 3283;

        public override string[] Keywords => new[] { "ARD" };

        public override int GetDefaultPort(Connection connection)
        {
            return DefaultPort;
        }

        public override string GetHost(Connection connection)
        {            
            // Any port suffix is removed here, while GetHostWithPort returns the stored string
            // unchanged.
            return ConnectionBusinessHelper.TrimPort(connection.AppleRemoteManagement.Host);
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.All)
        {
            return connection.AppleRemoteManagement.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            // A null connection yields 0 rather than a port.
            if (connection == null)
                return 0;

            // An explicit Port wins. When Port is 0 or negative, the port is taken from any suffix
            // on the Host string.
            if (connection.AppleRemoteManagement.Port > 0)
                return connection.AppleRemoteManagement.Port;

            return ConnectionBusinessHelper.ExtractPort(connection.AppleRemoteManagement.Host);
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.AppleRemoteManagement.UserName;
        }

        public override string GetHostWithPort(Connection connection)
        {
            return connection.AppleRemoteManagement.Host;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
                return;

            // Any port in the given host is dropped. To keep a port, use SetHostPort or
            // SetHostWithPort.
            connection.AppleRemoteManagement.Host = ConnectionBusinessHelper.TrimPort(host);
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.AppleRemoteManagement.Password = password;
            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
                return;

            // The port is written into the Host string, and also into the Port property when that
            // is set, since it takes precedence; the old suffix is trimmed first so ports never stack.
            if (connection.AppleRemoteManagement.Port > 0)
                connection.AppleRemoteManagement.Port = port;

            connection.AppleRemoteManagement.Host = ConnectionBusinessHelper.BuildHost(
                ConnectionBusinessHelper.TrimPort(connection.AppleRemoteManagement.Host), port);
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.AppleRemoteManagement.UserName = userName;
        }

        public override void SetHostWithPort(Connection connection, string host)
        {
            if (connection == null)
                return;

            // The value is stored as given, including any port suffix, so GetHostPort can later
            // extract it.
            connection.AppleRemoteManagement.Host = host;
        }
    }
}
