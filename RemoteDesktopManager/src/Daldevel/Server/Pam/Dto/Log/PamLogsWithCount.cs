using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto.Log
{
    /// <summary>A page of the server's PAM log and the count of all matching entries.</summary>
    public class PamLogsWithCount
    {
        public List<PamLogItem> LogEntries { get; set; } = new();

        public int Count { get; set; }
    }
}
