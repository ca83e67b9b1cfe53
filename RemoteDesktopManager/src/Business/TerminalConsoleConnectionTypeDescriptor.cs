/*
 * Describes a terminal console connection as an Infrastructure type that shares the Terminal
 * Services icon. Its host, domain, user name and password accessors map directly onto the
 * connection's TerminalConsole settings. Every accessor except GetParameter handles a null
 * connection. In that case the getters return null for the host and an empty string otherwise, the
 * setters do nothing, and SetHostPassword returns false.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class TerminalConsoleConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public TerminalConsoleConnectionTypeDescriptor() : base(Properties.BusinessResources.ConnectionType_TerminalConsole, ConnectionType.TerminalConsole, SvgNames.TerminalServices)
        {
            ConnectionCategory = ConnectionCategory.Infrastructure;

            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override string GetHost(Connection connection)
        {
            if (connection is null) 
                return null;

            return connection.TerminalConsole.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            if (connection is null)
                return string.Empty;

            return connection.TerminalConsole.Domain;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.All)
        {
            if (connection is null) 
                return string.Empty;

            return connection.TerminalConsole.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            if (connection is null)
                return string.Empty;

            return connection.TerminalConsole.UserName;
        }

        public override string GetParameter(Connection connection)
        {
            // The parameter is the same Host value that GetHost returns.
            return connection.TerminalConsole.Host;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection is null)
                return;

            connection.TerminalConsole.Host = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            if (connection is null)
                return;

            connection.TerminalConsole.Domain = domain;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            // A false result tells the caller the password was not stored.
            if (connection is null) 
                return false;

            connection.TerminalConsole.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            if (connection is null)
                return;

            connection.TerminalConsole.UserName = userName;
        }
    }
}
