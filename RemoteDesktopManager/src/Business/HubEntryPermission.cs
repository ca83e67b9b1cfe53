using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A user's or group's rights on a Hub entry (RoleId names the role they come from).</summary>
    public class HubEntryPermission
    {
        public Guid RoleId { get; set; }

        public string UserOrGroupID { get; set; }

        public bool ViewEntries { get; set; }

        public bool AddEntries { get; set; }

        public bool EditEntries { get; set; }

        public bool DeleteEntries { get; set; }

        public bool ExecuteEntries { get; set; }

        public bool ViewPassword { get; set; }

        public bool ViewSensitive { get; set; }

        public bool ViewPasswordHistory { get; set; }

        public bool ViewSensitiveHistory { get; set; }

        public bool ManageAttachments { get; set; }

        public bool ManageDocumentation { get; set; }

        public bool ViewEntryLogs { get; set; }

        public bool ViewEntryHistory { get; set; }

        public bool ForceCheckin { get; set; }

        public bool ApproveCheckout { get; set; }

        public bool TemporaryAccessApprover { get; set; }

        public bool ViewRecordings { get; set; }

        public bool EditVPNSSHGatewayConfiguration { get; set; }

        public bool EditSessionRecordingConfiguration { get; set; }

        /// <summary>The user's or group's display name, filled in by the permission editors.</summary>
        public string UserOrGroupName { get; set; }

        public HubEntryPermission Clone()
        {
            return (HubEntryPermission)MemberwiseClone();
        }

        /// <summary>
        /// Adds the rights that another permission of the same user or group grants; identity and
        /// role stay this one's.
        /// </summary>
        public void Merge(HubEntryPermission other)
        {
            if (other == null || ReferenceEquals(other, this))
            {
                return;
            }

            ViewEntries |= other.ViewEntries;
            AddEntries |= other.AddEntries;
            EditEntries |= other.EditEntries;
            DeleteEntries |= other.DeleteEntries;
            ExecuteEntries |= other.ExecuteEntries;
            ViewPassword |= other.ViewPassword;
            ViewSensitive |= other.ViewSensitive;
            ViewPasswordHistory |= other.ViewPasswordHistory;
            ViewSensitiveHistory |= other.ViewSensitiveHistory;
            ManageAttachments |= other.ManageAttachments;
            ManageDocumentation |= other.ManageDocumentation;
            ViewEntryLogs |= other.ViewEntryLogs;
            ViewEntryHistory |= other.ViewEntryHistory;
            ForceCheckin |= other.ForceCheckin;
            ApproveCheckout |= other.ApproveCheckout;
            TemporaryAccessApprover |= other.TemporaryAccessApprover;
            ViewRecordings |= other.ViewRecordings;
            EditVPNSSHGatewayConfiguration |= other.EditVPNSSHGatewayConfiguration;
            EditSessionRecordingConfiguration |= other.EditSessionRecordingConfiguration;
        }
    }
}
