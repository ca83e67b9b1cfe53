using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The folder a log entry names.</summary>
    public class FolderLogEntry
    {
        public Guid? ID { get; set; }

        public string Name { get; set; }
    }
}
