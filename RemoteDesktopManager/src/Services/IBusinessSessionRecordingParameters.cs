using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Recording;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// What a connection result needs to record its session: whether the entry can record, how and where,
    /// and the file to record to. BusinessSessionRecordingParameters is the program's implementation.
    /// </summary>
    public interface IBusinessSessionRecordingParameters
    {
        bool IsReadyToOpen(Connection connection);

        bool IsSessionRecordingSupported(Connection connection);

        FormatFileNameResult ResolveSessionRecordingFileName(Connection connection, string connectionLogID, SessionRecordingType recordingType, SessionRecordingMode sessionRecordingMode);

        SessionRecordingMode ResolveSessionRecordingMode(Connection connection);

        SessionRecordingTarget ResolveSessionRecordingTarget(Connection connection);
    }
}
