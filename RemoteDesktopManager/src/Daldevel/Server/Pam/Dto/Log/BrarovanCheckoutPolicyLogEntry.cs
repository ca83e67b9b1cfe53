using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto.Log
{
    /// <summary>The checkout policy a server log entry names.</summary>
    public class BrarovanCheckoutPolicyLogEntry
    {
        public Guid? ID { get; set; }

        public string Name { get; set; }
    }
}
