using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A folder or account of the tree the brokering dialog shows.</summary>
    public class BrokeringTreeItem
    {
        public Guid? ItemId { get; set; }

        public string DisplayName { get; set; }

        public Daldevel.Server.Managers.Pam.Enums.TreeItemType ItemType { get; set; }

        public string Username { get; set; }

        public List<BrokeringTreeItem> Children { get; set; }
    }
}
