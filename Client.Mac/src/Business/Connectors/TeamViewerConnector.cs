/*
 * Launches the TeamViewer application for an entry through the macOS open command. It first
 * resolves the application's path, rejecting a missing one or a Host build. It then builds -i and
 * -p arguments from the entry's ID and password, starts the process and waits the entry's
 * configured time. The result wraps the process with session recording parameters, and failures
 * are logged and shown with the password left out. FormatID groups nine-character IDs in threes.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{  
    [ConnectorForConnectionTypeDescriptor(typeof(TeamViewerConnectionTypeDescriptor), false)]
    public class TeamViewerConnector : BaseConnector
    {
        #region Base Class Override

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // Have to use:
            // FullPathForApplication() to deal with non standard paths
            string tvPath = NSWorkspace.SharedWorkspace.FullPathForApplication("TeamViewer");

            // A path containing "TeamViewer Host" is treated the same as no installation, so a
            // message is shown and null is returned.
            if (string.IsNullOrWhiteSpace(tvPath) || tvPath.Contains("TeamViewer Host"))
            {
                var result = MessageBox.Show(MsgResources.UnableToFindTheTeamViewerApplicationMakeSureItSInstalledAndCheckTheConfiguredPathInTheRemoteDesktopManagerOptions);
                return null;
            }

            string cmd = string.Empty;

            // The ID is passed only when one is set and the mode is not PresentationMode, and it
            // is auto-formatted when that option is on.
            if (!string.IsNullOrEmpty(connection.TeamViewer.ID))
            {
                if (connection.TeamViewer.ConnectionType != TeamViewerConnectionType.PresentationMode)
                {
                    string id = connection.TeamViewer.ID;
                    if (OptionManager.Options.TeamViewerIsIDAutoFormated)
                    {
                        id = FormatID(id);
                    }

                        cmd = " -i " + StringUtils.QuoteString(id);
                }
            }

            // The password is appended whenever it is set, even when no ID argument was added.
            if (!string.IsNullOrEmpty(connection.TeamViewer.Password))
            {
                    cmd += " -p " + StringUtils.QuoteString(connection.TeamViewer.Password);
                }

            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("open", "-n -a " + cmd.Trim());

                // The working directory is the folder of the resolved TeamViewer path, and it is
                // left unset when that folder comes out empty.
                string dir = Path.GetDirectoryName(Path.GetFullPath(tvPath));
                if (!string.IsNullOrEmpty(dir))
                {
                    psi.WorkingDirectory = dir;
                }
                var prc = Process.Start(psi);
                // The sleep blocks the calling thread for the entry's WaitTime before the result
                // is built.
                System.Threading.Thread.Sleep(connection.TeamViewer.WaitTime); //connecting to a target and having it appear is async. This waits.
                return new TeamViewerConnectionResult(ConnectionType.TeamViewer, connection, openConnectionMode, prc, BusinessSessionRecordingParameters.Get());
            }
            catch (Exception err)
            {
                LogManager.LogInfo(err.ToString());
                // The message shows the tool's path and arguments together, up to the password,
                // which is left out.
                MessageBox.Show(String.Format(MsgResources.UnableToExecuteTeamViewerX, tvPath + " " + cmd.Split(" -p ")[0]));                
                return null;
            }
        }
        #endregion

        #region Private methods     

        private static string GetCommandID(TeamViewerConnection teamViewerConnection)
        {
            // An empty ID or PresentationMode leads to GetNoIDCommandPart, which returns null; any
            // other case maps the connection type to a mode argument.
            if (string.IsNullOrEmpty(teamViewerConnection.ID) || teamViewerConnection.ConnectionType == TeamViewerConnectionType.PresentationMode)
            {
                return GetNoIDCommandPart(teamViewerConnection);
            }
            
            return GetModeCommandPart(teamViewerConnection.ConnectionType);
        }

        /// <summary>
        /// The ID is trimmed, and a null ID becomes empty; exactly nine characters are split into
        /// groups of three, so "123456789" becomes "123 456 789", and any other length is returned
        /// as trimmed.
        /// </summary>
        private static string FormatID(string teamViewerId)
        {
            teamViewerId = StringUtils.NullToEmpty(teamViewerId).Trim();

            if (!string.IsNullOrEmpty(teamViewerId) && teamViewerId.Length == 9)
            {
                return teamViewerId.Substring(0, 3) + " " + teamViewerId.Substring(3, 3) + " " + teamViewerId.Substring(6, 3);
            }

            return teamViewerId;
        }

        private static string GetNoIDCommandPart(TeamViewerConnection teamViewerConnection)
        {
            return null;
        }
        /// <summary>
        /// Each mode string starts with a space so it can be appended directly to a command; modes
        /// not listed here add nothing.
        /// </summary>
        private static string GetModeCommandPart(TeamViewerConnectionType mode)
        {
            // https://www.teamviewer.com/en/help/2235/#h2262-1
            switch (mode)
            {
                case TeamViewerConnectionType.FileTransfer:
                    return " -m fileTransfer";
                case TeamViewerConnectionType.VPN:
                    return " -m vpn";
                case TeamViewerConnectionType.RemoteControl:
                    return " -m remoteControl";
                default:
                    return string.Empty;
            }
        }
        #endregion
    }

    /// <summary>
    /// The embedded Splunk connector is registered twice for the Splunk descriptor, once with each
    /// boolean value, so both cases produce a Splunk view controller.
    /// </summary>
    [ConnectorForConnectionTypeDescriptor(typeof(SplunkConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(SplunkConnectionTypeDescriptor), true)]
    public class EmbeddedSplunkConnector : EmbeddedConnector
    {
        #region Constructor

        public EmbeddedSplunkConnector() {}

        #endregion

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedSplunkViewController(result);
        }

    }

}
