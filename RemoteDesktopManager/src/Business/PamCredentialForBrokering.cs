using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>An account a session can be brokered with.</summary>
    public class PamCredentialForBrokering
    {
        public Guid ID { get; set; }

        public Guid? FolderID { get; set; }

        public string Username { get; set; }

        public string Domain { get; set; }

        public bool CanReadSensitiveData { get; set; }
    }
}
