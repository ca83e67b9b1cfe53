/*
 * Starts an external VNC client for VNC and Apple Remote Desktop connections. Connect settles the
 * client type, with an Apple Remote Desktop connection type overriding the configured VNC type,
 * then hands Apple Remote Desktop to ConnectVNCARD and every other type to ConnectVNC. ConnectVNC
 * locates the client executable, builds its arguments from the connection and a configuration file
 * path, starts the process and wraps it in a ConnectionResult. It returns null after showing an
 * error when the executable is unusable or starting fails.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Client.ConnectorForConnectionTypeDescriptor(typeof(VNCConnectionTypeDescriptor), false)]
    [Client.ConnectorForConnectionTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor), false)]
    public partial class VNCConnector : BaseConnector
    {
        
        public VNCConnector()
        {

        }

                
        /// <summary>
        /// Connect to VNC
        /// </summary>
        public override Daldevel.RemoteDesktopManager.Business.Connectors.Results.ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // Example: a connection of type AppleRemoteDesktop whose VNC settings say RealVNC is
            // still routed to ConnectVNCARD.
            VNCType type = connection.VNC.VNCType;

            if (connection.ConnectionType == ConnectionType.AppleRemoteDesktop)
            {
                type = VNCType.AppleRemoteDesktop;
            }

            if (type == VNCType.AppleRemoteDesktop)
            {
                return ConnectVNCARD(connection, openConnectionMode);
            }
            else
            {
                return ConnectVNC(connection, type, openConnectionMode);
            }
        }


        private static string GetVNCOption(Connection connection, bool secureTunnel, VNCType type, string configFilePath)
        {
            // Only RealVNC and TightVNC get arguments; any other type yields an empty string, so
            // the client starts with no parameters.
            if (type == VNCType.RealVNC || type == VNCType.TightVNC)
            {
                return GetVNCStandardOption(connection, secureTunnel, configFilePath);
            }

            return string.Empty;
        }
        


        private static ConnectionResult ConnectVNC(Connection connection, VNCType vncType, OpenConnectionMode openConnectionMode)
        {
            string sExecutableFile = VNCManager.GetVNCExecutable(vncType);
            // An empty or whitespace path, or one containing ".app", stops here with null after
            // the error message.
            if (string.IsNullOrWhiteSpace(sExecutableFile) || sExecutableFile.Contains(".app"))
            {
                var res = UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, LocalizationManager.GetEnumText(vncType)));
                return null;
            }
            
            string sParams = null;
            try
            {
                // Tunneled mode sets the secure tunnel flag. The configuration path is resolved as
                // an argument before GetVNCOption runs, even for types that get no options.
                sParams = (GetVNCOption(connection, openConnectionMode == OpenConnectionMode.Tunneled, vncType, GetVNCConfigFilePath(connection))).Trim();

                Process process = Process.Start(sExecutableFile, sParams);
                // The result is tagged ConnectionType.VNC whatever the client type.
                return new ConnectionResult(ConnectionType.VNC, connection, openConnectionMode, process);
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                // If the failure came before sParams was assigned, the message is formatted with
                // null.
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToExecuteTheVNCApplicationX, sParams));

                return null;
            }
        }

        private static string GetVNCConfigFilePath(Connection connection)
        {
            // Example: ChooseFile with an empty ConfigFileName falls through to a temporary file
            // built from the embedded configuration, written as ASCII.
            if (connection.VNC.VNCConfig == VNCConfig.ChooseFile)
            {
                if (!string.IsNullOrEmpty(connection.VNC.ConfigFileName))
                {
                    return connection.VNC.ConfigFileName;
                }
            }

            return CreateTempConnectionConfigurationFile(connection.VNC.EmbeddedConfiguration, connection.Name, "vnc", System.Text.Encoding.ASCII);
        }
    }
}
