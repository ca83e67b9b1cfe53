/*
 * Starts a VNC session as a process and wraps it in a ConnectionResult. Connections of type
 * RemminaVNC get a configuration file path, either the stored one or a temporary file written from
 * the embedded configuration, and that path itself is started with no separate executable. Every
 * other VNC type goes through DoConnect.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Text;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Services.Helpers;

#endregion

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// VNC connector. (Type: VNC)
    /// </summary>
    [ConnectorForConnectionTypeDescriptorAttribute(typeof(VNCConnectionTypeDescriptor))]
    public partial class VNCConnector : BaseConnector
    {
        private String filename;

        #region Methods

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            VNCType connectionType = connection.VNC.VNCType;
            
            if (connectionType == VNCType.RemminaVNC)
            {
                // Passing null as the executable makes DoConnectToConfigFileName start the
                // configuration file path directly.
                return DoConnectToConfigFileName(connection, null, GetConfigurationFile(connection), openConnectionMode);
            }

            return DoConnect(connection, connectionType, openConnectionMode);
        }

        private bool ChecklForVNCApp(string clientName)
        {
            return true;
        }

        /// <summary>
        /// With no executable, the configuration file path is started as the process. Otherwise the
        /// executable is started with that path as its argument.
        /// </summary>
        private static ConnectionResult DoConnectToConfigFileName(Connection connection, String executable, String configFileName, OpenConnectionMode openConnectionMode)
        {
            try
            {
                Process proc;

                if (String.IsNullOrEmpty(executable))
                {
                    proc = Process.Start(configFileName);
                }
                else
                {
                    proc = Process.Start(executable, configFileName);
                }

                return new ConnectionResult(ConnectionType.VNC, connection, openConnectionMode, proc, BusinessSessionRecordingParameters.Get());
            }
            catch (Exception ex)
            {
                // log the exception in a global file to keep track of failed launches
                LogManager.LogInfo(ex.ToString());

                // The failure is logged at info level with the full exception text. The user sees
                // a message naming the executable, and the method returns null.
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToExecuteTheVNCApplicationX, executable));
                return null;
            }
        }

        /// <summary>
        /// A stored ConfigFileName wins. Otherwise the embedded configuration is written as an
        /// ASCII .vnc temporary file named after the connection, with spaces kept.
        /// </summary>
        private static String GetConfigurationFile(Connection connection)
        {
            if (!String.IsNullOrEmpty(connection.VNC.ConfigFileName))
            {
                return connection.VNC.ConfigFileName;
            }

            return CreateTempConnectionConfigurationFile(connection.VNC.EmbeddedConfiguration, connection.Name, ".vnc", Encoding.ASCII);
        }

        #endregion

    }
}
