/*
 * Opens VNC connections by handing a .vnc configuration file to an external program. Connect
 * routes TigerVNC entries to the desktop's file association by starting the file itself through
 * the shell. Every other VNC type goes to the vncviewer command with the file as its argument.
 * GetConfigurationFile supplies the entry's own file when one is set, or writes the embedded
 * configuration to a temporary ASCII .vnc file. Both paths end in DoConnectToConfigFileName, which
 * wraps the started process in a ConnectionResult or reports the failure and returns null.
 */
namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    using System;
    using System.Diagnostics;
    using System.Text;

    using Client;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Connectors;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;

    [ConnectorForConnectionTypeDescriptor(typeof(VNCConnectionTypeDescriptor), false)]
    public partial class VNCConnector : BaseCoreConnector
    {
        /// <summary>
        /// Holds the executable name last chosen by DoConnect, stored on the connector instance.
        /// </summary>
        private string filename;

        public VNCConnector(ConnectionEngine engine)
            : base(engine)
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var vncType = connection.VNC.VNCType;

            switch (vncType)
            {
                case VNCType.TigerVNC:
                    return DoConnectToConfigFileName(connection, null, GetConfigurationFile(connection), openConnectionMode);
                default:
                    return this.DoConnect(connection, vncType, openConnectionMode);
            }
        }

        private bool ChecklForVNCApp(string clientName)
        {
            return true;
        }

        /// <summary>
        /// The other VNC types hand the entry's configuration file to the VNC viewer command, vncviewer.
        /// </summary>
        private ConnectionResult DoConnect(Connection connection, VNCType vncType, OpenConnectionMode openConnectionMode)
        {
            filename = "vncviewer";
            if (!ChecklForVNCApp(filename))
            {
                return null;
            }

            return DoConnectToConfigFileName(connection, filename, GetConfigurationFile(connection), openConnectionMode);
        }

        /// <summary>
        /// A null or empty executable means the file is opened through the shell; otherwise the
        /// executable is started with the file path as its argument string. Any exception is logged
        /// as info and shown to the user with the executable name, which is empty on the shell
        /// path. The method then returns null.
        /// </summary>
        private static ConnectionResult DoConnectToConfigFileName(Connection connection, string executable, string configFileName, OpenConnectionMode openConnectionMode)
        {
            try
            {
                // Open .vnc connection file
                Process vncProcess;
                if (string.IsNullOrEmpty(executable))
                {
                    vncProcess = Process.Start(new ProcessStartInfo(configFileName) { UseShellExecute = true });
                }
                else
                {
                    vncProcess = Process.Start(executable, configFileName);
                }

                return new ConnectionResult(ConnectionType.VNC, connection, openConnectionMode, vncProcess, BusinessSessionRecordingParameters.Get());
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToExecuteTheVNCApplicationX, executable));
                return null;
            }
        }

        /// <summary>
        /// Example: with no ConfigFileName set, an entry named Lab gets a temporary .vnc file built
        /// from its embedded configuration. Unlike the RDP temporary file, the name keeps its
        /// spaces.
        /// </summary>
        private static string GetConfigurationFile(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.VNC.ConfigFileName))
            {
                return connection.VNC.ConfigFileName;
            }
            else
            {
                return CreateTempConnectionConfigurationFile(connection.VNC.EmbeddedConfiguration, connection.Name, ".vnc", Encoding.ASCII);
            }
        }
    }
}
