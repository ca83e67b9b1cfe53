/*
 * Reports a file name, whether recording can start and whether it was cancelled (false unless
 * passed); the parameterless constructor leaves all three null or false.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class StartRecordingResult
    {
        public StartRecordingResult(string fileName, bool canStartRecording, bool isCancelled = false)
        {
            FileName = fileName;
            CanStartRecording = canStartRecording;
            IsCancelled = isCancelled;
        }

        public StartRecordingResult()
        {
        }

        public bool CanStartRecording { get; set; }

        public string FileName { get; set; }

        public bool IsCancelled { get; set; }
    }
}
