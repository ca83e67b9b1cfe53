using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto.Log
{
    /// <summary>The one-time password template a server log entry names.</summary>
    public class BrarovanOtpTemplateLogEntry
    {
        public Guid? ID { get; set; }

        public string Name { get; set; }
    }
}
