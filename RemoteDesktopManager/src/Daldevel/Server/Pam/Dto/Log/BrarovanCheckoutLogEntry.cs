using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto.Log
{
    /// <summary>The checkout a server log entry names.</summary>
    public class BrarovanCheckoutLogEntry
    {
        public Guid? ID { get; set; }
    }
}
