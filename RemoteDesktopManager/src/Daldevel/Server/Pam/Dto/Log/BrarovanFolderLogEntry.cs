using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto.Log
{
    /// <summary>The folder a server log entry names.</summary>
    public class BrarovanFolderLogEntry
    {
        public Guid? ID { get; set; }

        public string Name { get; set; }
    }
}
