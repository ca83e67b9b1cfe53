using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A page of PAM log entries and the count of all the entries that match.</summary>
    public class LogsWithCount
    {
        public IEnumerable<LogDto> LogEntries { get; set; }

        public int Count { get; set; }
    }
}
