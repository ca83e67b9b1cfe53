using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The account a log entry names.</summary>
    public class CredentialLogEntry
    {
        public Guid? ID { get; set; }

        public string Name { get; set; }
    }
}
