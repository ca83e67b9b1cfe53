using Daldevel.RemoteDesktopManager.Business.Recording;

namespace Client
{
    #region [SEC-1388]

    /// <summary>
    /// Contract for recording one session; starting returns a StartRecordingResult for the caller
    /// to check.
    /// </summary>
    public interface ISessionRecorder
    {
        int Height { get; }
        bool IsExternalRecording { get; }
        RecorderTimer Timer { get; }
        int Width { get; }

        void RecordData(object data);
        void EndRecording();
        StartRecordingResult StartRecording(string recordingUrl);

        /// <summary>
        /// Starts on the recording target the recorder was created with.
        /// </summary>
        StartRecordingResult StartRecording() => StartRecording(null);

        void UpdateRecordingTime();
    }

    #endregion
}
