using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>The per-user and per-group rights set on a Hub entry.</summary>
    public class HubEntryPermissions
    {
        public HubEntryPermission[] Users { get; set; } = [];

        public HubEntryPermission[] Groups { get; set; } = [];
    }
}
