/*
 * Describes the Dell iDRAC remote entry type. It reads and writes host, port, user name and
 * password on the entry's DellRemoteAccessController settings, and it splits a combined
 * "host:port" string into those two parts. Embedded, fullscreen and session recording are enabled;
 * external mode is off.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DellRemoteAccessControllerConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public DellRemoteAccessControllerConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_DellRemoteAccessController, ConnectionType.DellIDrac, SvgNames.DellIDrac)
        {
            this.SupportExternal = false;
            this.SupportEmbedded = true;
            this.SupportFullscreen = true;
            this.SupportSessionRecording = true;
            this.ConnectionCategory = ConnectionCategory.Remote;
            this.UniversalCategory = ConnectionUniversalCategory.Remote;
        }

        /// <summary>
        /// Returned by GetDefaultPort whatever the entry holds.
        /// </summary>
        public static int DefaultPort => 5900;

        public override string[] Keywords => new string[] { "DELL", "IDRAC", "DRAC" };

        public override int GetDefaultPort(Connection connection)
        {
            return DefaultPort;
        }

        public override string GetHost(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return ConnectionBusinessHelper.TrimPort(connection.DellRemoteAccessController.Host);
        }

        /// <summary>
        /// The resolving mode is not used; the stored password is returned as is.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.NoPrompting)
        {
            if (connection == null)
            {
                return null;
            }

            return connection.DellRemoteAccessController.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            // An explicit port above zero wins; otherwise the port comes from ExtractPort on the
            // host text. With Port 0 and Host "srv:5901", the value is whatever ExtractPort reads
            // from "srv:5901".
            return (connection == null)
                ? 0
                : 
				connection.DellRemoteAccessController.Port > 0
					? connection.DellRemoteAccessController.Port
					: ConnectionBusinessHelper.ExtractPort(connection.DellRemoteAccessController.Host); 
        }

        public override string GetHostUserName(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            return connection.DellRemoteAccessController.Username;
        }

        /// <summary>
        /// With Host "srv" and Port 5901 this gives "srv:5901"; with Port 0 it returns Host
        /// unchanged, so any port already in the host text remains.
        /// </summary>
        public override string GetHostWithPort(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            if (connection.DellRemoteAccessController.Port > 0)
            {
                return $"{connection.DellRemoteAccessController.Host}:{connection.DellRemoteAccessController.Port}";
            }

            return connection.DellRemoteAccessController.Host;
        }

        /// <summary>
        /// The subtype is ignored, so only the connection type has to match.
        /// </summary>
        public override bool IsOfType(ConnectionType connectionType, string connectionSubType)
        {
            return (this.ConnectionType == connectionType);
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            // The port is trimmed before storing, so that Host and Port stay separate.
            connection.DellRemoteAccessController.Host = ConnectionBusinessHelper.TrimPort(host);
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }

            connection.DellRemoteAccessController.Password = password;
            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            // Negative ports are ignored, but zero is stored, and zero makes GetHostPort fall back
            // to parsing the host.
            if (connection == null || port < 0)
            {
                return;
            }

            connection.DellRemoteAccessController.Port = port;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.DellRemoteAccessController.Username = userName;
        }

        public override void SetHostWithPort(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            // The host is stored first, with its port trimmed, and the port is then read from the
            // original untrimmed string.
            this.SetHost(connection, host);
            this.SetHostPort(connection, ConnectionBusinessHelper.ExtractPort(host));
        }
    }
}
