/*
 * Maps the generic host, domain, user name and password accessors onto the Dameware block of an
 * entry, and lists open sessions by scanning running processes for the viewer. The constructor
 * passes the display name, type and icon to the base class, then sets the capability flags. No
 * state is kept apart from those flags.
 */
using static Daldevel.RemoteDesktopManager.Business.Repository;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Descriptor for the remote-support viewer. The constants give its executable, display name,
    /// default install folder and process name.
    /// </summary>
    public class DamewareConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public const string APPLICATION_FILE_NAME = "DWRCC.exe";

        public const string APPLICATION_NAME = "DameWare Mini Remote Control";

        /// <summary>
        /// A relative folder with no drive or root.
        /// </summary>
        public const string DEFAULT_PATH = @"SolarWinds\DameWare Remote Support";

        /// <summary>
        /// Process name without the ".exe" extension, used to find running sessions.
        /// </summary>
        public const string PROCESS_NAME = "dwrcc";

        /// <summary>
        /// Reads HostTypeManager.IsRepositorySupported once, when the descriptor is constructed.
        /// </summary>
        public DamewareConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_Dameware, ConnectionType.Dameware, SvgNames.Dameware)
        {
            this.SupportEmbedded = true;
            this.SupportConnectionOverrides = true;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
            this.RegisterInstallationPaths();
        }

        public override string GetHost(Connection connection)
        {
            return connection.Dameware.Host;
        }

        public override string GetHostDomain(Connection connection)
        {
            return connection.Dameware.Domain;
        }

        /// <summary>
        /// The resolving mode is ignored. The stored password is returned as is.
        /// </summary>
        public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Auto)
        {
            return connection.Dameware.Password;
        }

        public override string GetHostUserName(Connection connection)
        {
            return connection.Dameware.UserName;
        }

        /// <summary>
        /// Builds the list of open sessions from running processes. Passing processesCached lets
        /// callers reuse one process snapshot instead of querying again.
        /// </summary>
        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            // Processes are matched by PROCESS_NAME, which has no extension. Both image callbacks
            // use the default small and large images for the given arguments.
            return this.GetOpenedConnectionsFromProcess(DamewareConnectionTypeDescriptor.PROCESS_NAME, processesCached, (t, s) => ImageManager.GetDefaultSmallImage(t, s), (t, s) => ImageManager.GetDefaultLargeImage(t, s));
        }

        public override void SetHost(Connection connection, string host)
        {
            // Only SetHost ignores a null entry. The other setters and all getters read
            // connection.Dameware directly.
            if (connection == null) return;
            connection.Dameware.Host = host;
        }

        public override void SetHostDomain(Connection connection, string domain)
        {
            connection.Dameware.Domain = domain;
        }

        public override bool SetHostPassword(Connection connection, string password)
        {
            connection.Dameware.Password = password;
            // Always reports success, because the value is assigned without any check.
            return true;
        }

        public override void SetHostUserName(Connection connection, string userName)
        {
            connection.Dameware.UserName = userName;
        }

        private void RegisterInstallationPaths()
        {
        }
    }
}
