/*
 * Launches the TeamViewer application on macOS for a connection entry. It finds the application
 * through NSWorkspace, builds an argument string from the entry's TeamViewer ID, connection type
 * and password, and runs it through /usr/bin/env open. After starting the process it waits the
 * entry's configured wait time, then wraps the process in a TeamViewerConnectionResult. A missing
 * application or a launch exception shows an error message and returns null.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

using Daldevel.RemoteDesktopManager.ConnectionTypeDescriptors;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (TeamViewerConnectionTypeDescriptor), false)]
    public class TeamViewerConnector : BaseConnector
    {
        // The TeamViewer connection code takes advantage of 
        // https://developer.apple.com/library/mac/documentation/FileManagement/Conceptual/FileSystemProgrammingGuide/Articles/OpeningFiles.html

        public TeamViewerConnector()
        {
        }

        public override Results.ConnectionResult Connect(Business.Connection connection, OpenConnectionMode openConnectionMode)
        {
            string teamViewerExecutablePath = AppKit.NSWorkspace.SharedWorkspace.FullPathForApplication("TeamViewer");

            // An empty or whitespace path, or one containing "FileNotFound", is treated as
            // TeamViewer not being installed.
            if (string.IsNullOrWhiteSpace(teamViewerExecutablePath) || teamViewerExecutablePath.Contains("FileNotFound"))
            {
                bool result = UIManager.ShowErrorMessage(MsgResources.UnableToFindTheTeamViewerApplicationMakeSureItSInstalledAndCheckTheConfiguredPathInTheRemoteDesktopManagerOptions);
                return null;
            }

            string args = String.Empty;

            // Without an ID, no mode or ID arguments are added, and a VoIP session never gets them
            // either; the password may still be appended below.
            if (!string.IsNullOrEmpty(connection.TeamViewer.ID))
            {
                if (connection.TeamViewer.ConnectionType != TeamViewerConnectionType.VoipSession)
                {
                    string rid = connection.TeamViewer.ID;

                    // With auto-formatting on, a nine-character ID such as 123456789 becomes "123
                    // 456 789" before it is quoted.
                    if (OptionManager.Options.TeamViewerIsIDAutoFormated)
                    {
                        rid = FormatID(rid);
                    }

                    // The launch parameter ends with a space, as in "-l RemoteControl --ID "
                    // followed by the quoted ID. For a type not in the switch it is empty, and
                    // only the quoted ID is passed.
                    args = GetConnectionTypeLaunchParameter(connection.TeamViewer) + StringUtils.QuoteString(rid);
                }
            }

            if (!string.IsNullOrEmpty(connection.TeamViewer.Password))
            {
                // The password is appended even when no ID arguments were built. The leading space
                // this leaves is removed by Trim below.
                args = args + " --Password " + StringUtils.QuoteString(connection.TeamViewer.Password);
            }

            try
            {
                // The arguments go to the open command, while the looked-up application path is
                // used only for the working directory.
                var startInfo = new ProcessStartInfo("/usr/bin/env", "open " + args.Trim());

                // GetFullPath normalises the path before its parent directory is taken; a null or
                // empty directory leaves the default working directory.
                string executableDirectoryPath = Path.GetDirectoryName(Path.GetFullPath(teamViewerExecutablePath));
                if (!string.IsNullOrEmpty(executableDirectoryPath))
                {
                    startInfo.WorkingDirectory = executableDirectoryPath;
                }

                Process proc = Process.Start(startInfo);

                // Blocks the caller for the entry's WaitTime after the process starts and before
                // the result is built.
                UIManager.Sleep(connection.TeamViewer.WaitTime);

                return new TeamViewerConnectionResult(ConnectionType.TeamViewer, connection, openConnectionMode, proc, BusinessSessionRecordingParameters.Get());
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                // The message shows the looked-up path and the arguments up to the password, which
                // is left out, not the "open" command that actually ran.
                var result = UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToExecuteTeamViewerX, (teamViewerExecutablePath + " " + args.Split(" --Password ")[0])));
                return null;
            }
        }

        /// <summary>
        /// Returns null for every connection; concatenating a null string in C# acts like an empty
        /// one.
        /// </summary>
        static string GetVoipSessionLaunchParameter(TeamViewerConnection connection)
        {
            return null;
        }

        /// <summary>
        /// An empty ID or a VoIP session goes to the VoIP helper. Every other connection is mapped
        /// from its connection type by the overload below.
        /// </summary>
        static string GetConnectionTypeLaunchParameter(TeamViewerConnection connection)
        {
            if (string.IsNullOrEmpty(connection.ID) || connection.ConnectionType ==
                TeamViewerConnectionType.VoipSession)
            {
                return GetVoipSessionLaunchParameter(connection);
            }

            return GetConnectionTypeLaunchParameter(connection.ConnectionType);
        }

        /// <summary>
        /// A null ID becomes empty and whitespace is trimmed. Only an ID of exactly nine characters
        /// is split into three groups, so " 987654321 " gives "987 654 321"; any other length is
        /// returned trimmed but otherwise unchanged.
        /// </summary>
        static string FormatID(string teamViewerID)
        {
            teamViewerID = StringUtils.NullToEmpty(teamViewerID).Trim();

            if (!string.IsNullOrEmpty(teamViewerID) && teamViewerID.Length == 9)
            {
                return teamViewerID.Substring(0, 3) + " " + teamViewerID.Substring(3, 3) + " " + teamViewerID.Substring(6, 3);
            }

            return teamViewerID;
        }

        /// <summary>
        /// Each mapped value ends in "--ID " with a trailing space, so the quoted ID can be
        /// appended directly.
        /// </summary>
        static string GetConnectionTypeLaunchParameter(TeamViewerConnectionType connectionType)
        {
            switch (connectionType)
            {
                case TeamViewerConnectionType.RemoteControl:
                    return "-l RemoteControl --ID ";
                case TeamViewerConnectionType.Presentation:
                    return "-l Presentation --ID ";
                case TeamViewerConnectionType.FileTransfer:
                    return "-l FileTransfer --ID ";
                default:
                    return string.Empty;
            }
        }

    }
}
