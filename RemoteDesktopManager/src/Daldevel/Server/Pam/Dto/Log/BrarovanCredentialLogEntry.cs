using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto.Log
{
    /// <summary>The account a server log entry names.</summary>
    public class BrarovanCredentialLogEntry
    {
        public Guid? ID { get; set; }

        public string Name { get; set; }
    }
}
