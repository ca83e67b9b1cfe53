using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A Hub entry role: its name and the rights it grants.</summary>
    public class HubEntryRole
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public HubEntryPermission Permission { get; set; }
    }
}
