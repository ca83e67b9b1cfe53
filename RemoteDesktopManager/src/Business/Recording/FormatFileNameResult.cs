/*
 * Holds the outcome of preparing a recording file name: the name, whether recording may start, and
 * a cancelled flag that defaults to false in the full constructor.
 */
namespace Daldevel.RemoteDesktopManager.Business.Recording
{
    public class FormatFileNameResult
    {
        public FormatFileNameResult() { }

        public FormatFileNameResult(string fileName, bool canStartRecording, bool isCancelled = false)
        {
            FileName = fileName;
            CanStartRecording = canStartRecording;
            IsCancelled = isCancelled;
        }

        public string FileName { get; set; }
        public bool CanStartRecording { get; set; }
        public bool IsCancelled { get; set; }
    }
}
