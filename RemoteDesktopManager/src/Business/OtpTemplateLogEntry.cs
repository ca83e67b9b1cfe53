using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The one-time password template a log entry names.</summary>
    public class OtpTemplateLogEntry
    {
        public Guid? ID { get; set; }

        public string Name { get; set; }
    }
}
