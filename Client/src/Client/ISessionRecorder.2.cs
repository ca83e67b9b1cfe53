/*
 * Records a session: started from a recording URL, fed untyped data objects, exposing frame size
 * and a timer, then ended.
 */
using Daldevel.RemoteDesktopManager.Business.Recording;

namespace Client
{
    public interface ISessionRecorder
    {
        int Height { get; }

        bool IsExternalRecording { get; }

        RecorderTimer Timer { get; }

        int Width { get; }

        void RecordData(object data);

        void EndRecording();

        StartRecordingResult StartRecording(string recordingUrl);

        void UpdateRecordingTime();
    }
}
