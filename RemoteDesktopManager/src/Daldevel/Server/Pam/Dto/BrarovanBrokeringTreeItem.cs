using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A folder or account of the server's brokering tree.</summary>
    public class BrarovanBrokeringTreeItem
    {
        public Guid? ItemId { get; set; }

        public string DisplayName { get; set; }

        public Daldevel.Server.Managers.Pam.Enums.TreeItemType ItemType { get; set; }

        public string Username { get; set; }

        public List<BrarovanBrokeringTreeItem> Children { get; set; }
    }
}
