/*
 * Pairs a can-start flag with an error message for starting a recording.
 */
namespace Daldevel.RemoteDesktopManager.Business.Recording
{
    public class StartRecordingResult
    {
        public bool CanStartRecording { get; set; }

        public string ErrorMessage { get; set; }
    }
}
