/*
 * Implements IRecorderService under the name "RecorderService" and delegates the inherited session
 * recording target lookup for an engine and connection to RecorderManager.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class RecorderService : IRecorderService
    {
        public string ServiceName => "RecorderService";

        public SessionRecordingTarget GetInheritedSessionRecordingTarget(ConnectionEngine engine, Connection connection)
        {
            return RecorderManager.GetInheritedSessionRecordingTarget(engine, connection);
        }
    }
}
