using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A Hub vault role: its name and the rights it grants.</summary>
    public class HubVaultRole
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public HubVaultPermission Permission { get; set; }
    }
}
