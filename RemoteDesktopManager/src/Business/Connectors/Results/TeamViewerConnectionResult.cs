/*
 * Result type for a TeamViewer connection that adds no members of its own and passes the
 * connection type, connection, open mode, started process and recording parameters to
 * CustomConnectionResult.
 */
using Daldevel.RemoteDesktopManager.Services;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    public class TeamViewerConnectionResult : CustomConnectionResult
    {
        public TeamViewerConnectionResult(ConnectionType connectionType, Connection connection, OpenConnectionMode openConnection, Process process, IBusinessSessionRecordingParameters businessSessionRecordingParameters) : base(connectionType, connection, openConnection, process, businessSessionRecordingParameters)
        {
        }
    }
}
