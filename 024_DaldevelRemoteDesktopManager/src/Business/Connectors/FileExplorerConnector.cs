using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Registered as an external connector (false), unlike the embedded connectors.
    /// </summary>
    [ConnectorForConnectionTypeDescriptor(typeof(FileExplorerConnectionTypeDescriptor), false)]
    public class FileExplorerConnector : BaseConnector
    {
        private const string Command = "explorer.exe";

        public FileExplorerConnector()
        {
        }
    }
}
