/*
 * Describes the SMB connection type: the constructor sets which features it offers, and the
 * overrides read and write host, port and credentials on the connection's SMB settings. Host and
 * port share the single SMB.Host string. GetHostWithPort and SetHostWithPort use that string as
 * stored, while GetHost and SetHost pass it through ConnectionBusinessHelper.TrimPort. SetHostPort
 * rebuilds it from the trimmed host plus the new port.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SMBConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public SMBConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_SMB, ConnectionType.SMB, SvgNames.Ftp)
        {
            this.SupportAfterDisconnectEvent = true;
            this.SupportExternal = false;
            this.SupportEmbedded = true;
            this.SupportBatchEdit = true;
            this.SupportLogCloseExternal = global::RemoteDesktopManager.AddOn.ConnectionLogCloseMode.WarningIfDataNotting;
            this.SupportBuiltIn = true;
            this.SupportConnectionOverrides = true;
            this.SupportCredentialRepository = true;
            this.SupportCredentials = true;
            this.ConnectionCategory = ConnectionCategory.RemoteDesktop;
            this.SupportKeepTabOpenedOnDisconnect = true;
            // Host repository support is read from HostTypeManager each time a descriptor is
            // built, not fixed here.
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        /// <summary>
        /// Fixed SMB port. GetDefaultPort returns it for every connection and never reads its
        /// argument, so it also works with a null connection.
        /// </summary>
        public static int DefaultPort
        {
            get { return 445; }
        }

        public override string[] Keywords
        {
            get { return new[] { "SMB" }; }
        }

        public override int GetDefaultPort(Connection connection)
        {
            return DefaultPort;
        }

        public override string GetHost(Connection connection)
        {
            return ConnectionBusinessHelper.TrimPort(connection.SMB.Host);
        }

        /// <summary>
        /// The resolving mode is not used: the stored SMB password is returned as is.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Never)
        {
            return connection.SMB.Password;
        }
        public override string GetHostUserName(Connection connection)
        {
            return connection.SMB.UserName;
        }

        public override string GetHostWithPort(Connection connection)
        {
            return connection.SMB.Host;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }
            // The given host is trimmed before it is stored, so calling SetHost after SetHostPort
            // drops the port that was set.
            connection.SMB.Host = ConnectionBusinessHelper.TrimPort(host);
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.SMB.Password = password;
            return true;
        }

        public override void SetHostPort(Connection connection, int port)
        {
            if (connection == null)
            {
                return;
            }
            // The current host is trimmed first, so the new port replaces one already in the
            // string instead of being added to it.
            connection.SMB.Host = ConnectionBusinessHelper.BuildHost(ConnectionBusinessHelper.TrimPort(connection.SMB.Host), port);
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.SMB.UserName = userName;
        }

        public override void SetHostWithPort(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }
            connection.SMB.Host = host;
        }
    }
}
