using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A user's or group's rights on a Hub vault (RoleId names the role they come from).</summary>
    public class HubVaultPermission
    {
        public Guid RoleId { get; set; }

        public bool AddEntries { get; set; }

        public bool ApproveCheckout { get; set; }

        public bool ClearHistory { get; set; }

        public bool DeleteEntries { get; set; }

        public bool EditEntries { get; set; }

        public bool ExecuteEntries { get; set; }

        public bool ExportEntries { get; set; }

        public bool ForceCheckin { get; set; }

        public bool ManageAttachments { get; set; }

        public bool ManageDocumentation { get; set; }

        public bool ManageVault { get; set; }

        public bool RestoreEntries { get; set; }

        public bool TemporaryAccessApprover { get; set; }

        public bool ViewActivityLogs { get; set; }

        public bool ViewDeletedEntries { get; set; }

        public bool ViewEntries { get; set; }

        public bool ViewEntryHistory { get; set; }

        public bool ViewEntryLogs { get; set; }

        public bool ViewPassword { get; set; }

        public bool ViewPasswordHistory { get; set; }

        public bool ViewSensitive { get; set; }

        public bool ViewSensitiveHistory { get; set; }

        public bool ViewVault { get; set; }
    }
}
