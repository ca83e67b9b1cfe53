/*
 * Describes the Proxy Tunnel connection type: the constructor declares which features it supports,
 * and the host, port, user name and password accessors read and write the connection's ProxyTunnel
 * settings rather than the general host fields. Setters do nothing for a null connection, and the
 * port setter also ignores negative values. SetHostWithPort relies on that check so that an
 * unparsable port leaves the stored one unchanged. The default port depends on the proxy type.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Encoding = System.Text.Encoding;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provides dedicated parameters only available for Proxy Tunnel. Do not use this class directly to override the default behavior, but instead use <see cref="ConnectionTypeDescriptor"/> class.
    /// </summary>
    public class ProxyTunnelConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public ProxyTunnelConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_ProxyTunnel, ConnectionType.ProxyTunnel, SvgNames.ProxyTunnel)
        {
            SupportEmbedded = true;
            SupportPreConnect = true;
            SupportLogCloseExternal = ConnectionLogCloseMode.LogCloseExternal;
            SupportNoCredentialLogon = true;
            // Taken from HostTypeManager when each descriptor is built rather than hard-coded.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public const int HTTP_DEFAULT_PORT = 80;
        public const int SOCKS_DEFAULT_PORT = 1080;

        public override string[] Keywords => new[] { "PROXY", "SOCKS", "TUNNEL", "HTTP" };

		/// <summary>
		/// Any proxy type other than HTTP falls back to the SOCKS port, for example HTTP gives 80
		/// and every other type gives 1080.
		/// </summary>
		public override int GetDefaultPort(Connection connection)
        {
            if (connection.ProxyTunnel.ProxyType == ProxyTunnelType.HTTP)
				return HTTP_DEFAULT_PORT;
            else
                return SOCKS_DEFAULT_PORT;
		}

        public override string GetHost(Connection connection)
        {
            return connection.ProxyTunnel.ProxyHost;
        }

        /// <summary>
        /// Returns the stored proxy password as is, without using the resolving argument.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.ToValue)
        {
            return connection.ProxyTunnel.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            return connection.ProxyTunnel.ProxyPort;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.ProxyTunnel.Username;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.ProxyTunnel.ProxyHost = host;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }

            connection.ProxyTunnel.Password = password;

            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
            {
                return;
            }

            // A negative port is never stored, so the -1 fallback used by SetHostWithPort keeps
            // the previous port.
            if (port < 0)
            {
                return;
            }

            connection.ProxyTunnel.ProxyPort = port;
        }

        public override void SetHostUserName(Connection connection, string username)
        {
            if (connection == null)
            {
                return;
            }

            connection.ProxyTunnel.Username = username;
        }
        
        /// <summary>
        /// The full input string is stored as the host, and the port is then parsed from it with -1
        /// as the fallback. For example, "proxy:3128" would set the port to 3128, while a string
        /// with no port passes -1, which SetHostPort ignores.
        /// </summary>
        public override void SetHostWithPort(Connection connection, string host)
        {
            SetHost(connection, host);
            SetHostPort(connection, ConnectionBusinessHelper.ExtractPort(host, -1));
        }

        /// <summary>
        /// Returns true for every connection, regardless of its settings.
        /// </summary>
        public override bool SupportLinkableVPNProxyTunnel(Connection connection)
        {
            return true;
        }
    }
}
