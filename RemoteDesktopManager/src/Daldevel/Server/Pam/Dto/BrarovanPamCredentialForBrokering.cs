using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>An account the server offers for brokering a session.</summary>
    public class BrarovanPamCredentialForBrokering
    {
        public Guid ID { get; set; }

        public Guid? FolderID { get; set; }

        public string Username { get; set; }

        public string Domain { get; set; }

        public bool CanReadSensitiveData { get; set; }
    }
}
