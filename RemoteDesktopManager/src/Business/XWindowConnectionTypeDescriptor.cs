/*
 * Describes the X Window connection type, which takes no credentials, credential repository or
 * overrides. Open sessions are found by matching running processes against PROCESS_NAME and are
 * shown with the default small and large images. The connection's XWindow file name is handed out
 * as its parameter.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class XWindowConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public XWindowConnectionTypeDescriptor()
            : base(Properties.BusinessResources.ConnectionType_XWindow, ConnectionType.XWindow, SvgNames.XWindow)
        {
            this.SupportConnectionOverrides = false;
            this.SupportCredentialRepository = false;
            this.SupportCredentials = false;
            this.RegisterInstallationPaths();
        }

        /// <summary>
        /// Reports "None" as the default OS instead of a platform name.
        /// </summary>
        public override string DefaultOS => "None";

        public override string[] Keywords => new string[] { "LINUX", "XMING", "XLAUNCH" };

        public const string APPLICATION_NAME = "XLaunch";

        public const string PROCESS_NAME = "xlaunch";

        public const string APPLICATION_FILE_NAME = "xlaunch.exe";

        /// <summary>
        /// The optional processesCached array is passed unchanged to
        /// GetOpenedConnectionsFromProcess, together with PROCESS_NAME and the two image lookups.
        /// </summary>
        public override OpenedConnection[] GetOpenedConnections(System.Diagnostics.Process[] processesCached = null)
        {
            return this.GetOpenedConnectionsFromProcess(XWindowConnectionTypeDescriptor.PROCESS_NAME, processesCached, (t, s) => ImageManager.GetDefaultSmallImage(t, s), (t, s) => ImageManager.GetDefaultLargeImage(t, s));
        }

        public override string GetParameter(Connection connection)
        {
            return connection.XWindow.FileName;
        }

        private void RegisterInstallationPaths()
        {
        }
    }
}
