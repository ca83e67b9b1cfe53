/*
 * Holds the fields of a log entry update with no logic of its own. The constructor stamps DateTime
 * with the local time at creation, so callers meaning another moment must overwrite it; the
 * nullable ints start null, keeping an unset value apart from 0.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Attributes.Service(Includes = new int[] { 0 })]
    public class UpdateLogEntryEntity
    {
        public UpdateLogEntryEntity()
        {
            this.DateTime = System.DateTime.Now;
        }

        public int? CloseMode { get; set; }
        public string ClosePrompt { get; set; }
        public string ResultID { get; set; }
        public DateTime DateTime { get; set; }
        public string UserName { get; set; }
        public int? ActiveTime { get; set; }
        public bool HasSessionRecording { get; set; }
        public int? ProcessExitCode { get; set; }
        public string TicketNumber { get; set; }
    }
}
