/*
 * Starts explorer.exe on an entry's folder and wraps the started process in a ConnectionResult of
 * type FileExplorer.
 */
using System.Diagnostics;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(FileExplorerConnectionTypeDescriptor), false)]
    public class FileExplorerConnector : BaseConnector
    {
        private const string Command = "explorer.exe";

        public FileExplorerConnector()
        {
        }

        /// <summary>
        /// Opens the explorer on the entry's folder, on its host's share when a host is set.
        /// </summary>
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var fileExplorer = connection.FileExplorer;
            // With Host "srv" and Folder "share\docs" the path is \\srv\share\docs. With an empty
            // Host, the Folder is used as it stands.
            var path = string.IsNullOrEmpty(fileExplorer.Host)
                ? fileExplorer.Folder
                : @"\\" + fileExplorer.Host + @"\" + fileExplorer.Folder;

            // The path is wrapped in quotes so that a folder with spaces reaches explorer.exe as
            // one argument.
            var process = Process.Start(Command, "\"" + path + "\"");
            return new ConnectionResult(ConnectionType.FileExplorer, connection, openConnectionMode, process);
        }
    }
}
