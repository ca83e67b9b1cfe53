using System;

namespace Client.Views.DetailViews
{
    /// <summary>
    /// Carries the recording id of the log entry whose recording column was activated.
    /// </summary>
    public class GoToRecordingsEventArgs : EventArgs
    {
        public GoToRecordingsEventArgs(Guid recordingId)
        {
            RecordingId = recordingId;
        }

        public Guid RecordingId { get; set; }
    }
}
