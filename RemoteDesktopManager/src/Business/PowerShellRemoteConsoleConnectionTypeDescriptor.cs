/*
 * Describes the PowerShell remote console connection type as a terminal. It supports pre-connect,
 * external, embedded and built-in use, credentials, a credential repository, overrides and run-as.
 * Its accessors map the base descriptor's host, port, domain, user name and password operations
 * onto the connection's PowerShell settings.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PowerShellRemoteConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public PowerShellRemoteConsoleConnectionTypeDescriptor()
            : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.ConnectionType_PowerShellRemoteConsole, ConnectionType.PowerShellRemoteConsole, SvgNames.PowerShellRemoteConsole)
        {
            this.ConnectionCategory = ConnectionCategory.Terminal;
            this.SupportPreConnect = true;
            this.SupportExternal = true;
            this.SupportEmbedded = true;
            this.SupportCredentialRepository = true;
            this.SupportCredentials = true;
            this.SupportBuiltIn = true;
            this.SupportConnectionOverrides = true;
            this.SupportRunAs = true;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override string GetHost(Connection connection)
        {
            return connection.PowerShell.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.PowerShell.Domain;
        }

        /// <summary>
        /// The resolving mode is ignored, and the stored password is returned unchanged.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.All)
        {
            return connection.PowerShell.Password;
        }

        public override int GetHostPort(Connection connection)
        {
            return connection.PowerShell.Port;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.PowerShell.UserName;
        }

        public override void SetHost(Connection connection, string host)
        {
            // Only SetHost guards against a null connection, returning without a change. The other
            // accessors dereference it directly and throw NullReferenceException on null.
            if (connection == null)
            {
                return;
            }

            // The host text passes through ConnectionBusinessHelper.TrimPort before it is stored.
            // The port is read and written separately, through GetHostPort and SetHostPort.
            connection.PowerShell.Host = ConnectionBusinessHelper.TrimPort(host);
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.PowerShell.Domain = domain;
        }

        /// <summary>
        /// Always returns true, because the password is stored without any check.
        /// </summary>
        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.PowerShell.Password = password;
            return true;
        }

        /// <summary>
        /// The port is stored as given, with no range check, so zero or negative values pass
        /// straight through.
        /// </summary>
        public override void SetHostPort(Connection connection, int port)
        {
            connection.PowerShell.Port = port;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.PowerShell.UserName = userName;
        }
    }
}
