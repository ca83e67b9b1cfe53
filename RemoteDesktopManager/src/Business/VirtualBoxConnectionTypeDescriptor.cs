/*
 * Describes the VirtualBox connection type, which is launched through an external tool and has
 * credential support and the credential repository turned off. Open sessions are detected by
 * matching running processes against PROCESS_NAME, using the default small and large images. The
 * launch parameter is the machine name stored in the connection's VirtualBox settings.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Provides dedicated parameters only available for Virtual Box. Do not use this class directly to override the default behavior, but instead use <see cref="ConnectionTypeDescriptor"/> class.
    /// </summary>
    public class VirtualBoxConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public const string APPLICATION_FILE_NAME = "vboxmanage.exe";
        public const string APPLICATION_NAME = "Oracle VirtualBox";
        public const string PROCESS_NAME = "VirtualBox";

        public VirtualBoxConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_VirtualBox, ConnectionType.VirtualBox, SvgNames.VirtualBox)
        {
            ConnectionCategory = ConnectionCategory.DesktopShareExternalTool;
            SupportCredentialRepository = false;
            SupportCredentials = false;
            RegisterInstallationPaths();
        }

        public override string[] Keywords => new[] { "VM", "SUN" };

        /// <summary>
        /// processesCached lets a caller pass an already captured process list and defaults to
        /// null. The base helper matches it against the VirtualBox process name.
        /// </summary>
        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            return GetOpenedConnectionsFromProcess(PROCESS_NAME, processesCached,
                (t, s) => ImageManager.GetDefaultSmallImage(t, s),
                (t, s) => ImageManager.GetDefaultLargeImage(t, s));
        }

        /// <summary>
        /// Only the machine name is returned, so other VirtualBox settings do not affect the
        /// parameter.
        /// </summary>
        public override string GetParameter(Connection connection)
        {
            return connection.VirtualBox.MachineName;
        }
        
        private void RegisterInstallationPaths()
        {
        }
    }
}
