/*
 * Describes a remote-control connection type whose host, domain, user name and password live in
 * the connection's Radmin settings. Running sessions are found by scanning processes named
 * PROCESS_NAME. Credentials, the credential repository and custom open are enabled. Host
 * repository support is copied from HostTypeManager.IsRepositorySupported when the descriptor is
 * constructed.
 */
using Daldevel.RemoteDesktopManager.Managers;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RadminConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        /// <summary>
        /// These are the file, display and process names of the external viewer. Of the three, only
        /// PROCESS_NAME is used in this class.
        /// </summary>
        public const string APPLICATION_FILE_NAME = "radmin.exe";
        public const string APPLICATION_NAME = "Radmin Viewer";
        public const string PROCESS_NAME = "radmin";

        public RadminConnectionTypeDescriptor() :
            base(Properties.BusinessResources.ConnectionType_Radmin, ConnectionType.Radmin, SvgNames.Radmin)
        {
            this.SupportCredentials = true;
            this.SupportCredentialRepository = true;
            this.SupportConnectionOverrides = false;
            this.SupportCustomOpen = true;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;

            this.RegisterInstallationPaths();
        }

        public override string GetHost(Connection connection)
        {
            return connection.Radmin.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.Radmin.Domain;
        }

        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Preview)
        {
            return connection.Radmin.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.Radmin.Username;
        }

        /// <summary>
        /// Delegates to the base process scan using PROCESS_NAME and supplies the default small and
        /// large image lookups for matched sessions. The optional cached process array is passed
        /// through unchanged.
        /// </summary>
        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            return base.GetOpenedConnectionsFromProcess(PROCESS_NAME, processesCached, (t, s) => ImageManager.GetDefaultSmallImage(t, s), (t, s) => ImageManager.GetDefaultLargeImage(t, s));
        }

        /// <summary>
        /// Sets the mode to Connect on the connection object itself, so the change stays on it
        /// after this call. It always reports success.
        /// </summary>
        public override bool PrepareCustomOpen(Connection connection)
        {
            connection.Radmin.Mode = RadminMode.Connect;
            return true;
        }

        /// <summary>
        /// The setters return early on a null connection, and SetHostPassword signals that case by
        /// returning false. The getters above have no such check.
        /// </summary>
        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }
            connection.Radmin.Host = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }
            connection.Radmin.Domain = domain;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return false;
            }
            connection.Radmin.Password = password;
            return true;
        }

        public override void SetHostUserName(Connection connection, string username)
        {
            if (connection == null)
            {
                return;
            }
            connection.Radmin.Username = username;
        }

        private void RegisterInstallationPaths()
        {
        }
    }
}
