// Stand-in for the maker's Hub client SDK: permissions, roles and the access and checkout requests.
namespace Daldevel.Hub.Clients
{
    /// <summary>An entry-level grant; RoleId names the role it comes from.</summary>
    public class EntryPermission
    {
        public Guid? RoleId { get; set; }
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
    }

    public class EntryPermissionRole : EntryPermission { }

    /// <summary>Rights granted for a while on an entry; a null flag is one the grant leaves unset.</summary>
    public class TemporaryEntryPermission
    {
        public bool? ViewEntries { get; set; }
        public bool? AddEntries { get; set; }
        public bool? EditEntries { get; set; }
        public bool? DeleteEntries { get; set; }
        public bool? ExecuteEntries { get; set; }
        public bool? ViewPassword { get; set; }
        public bool? ViewSensitive { get; set; }
        public bool? ViewPasswordHistory { get; set; }
        public bool? ViewSensitiveHistory { get; set; }
        public bool? ManageAttachments { get; set; }
        public bool? ManageDocumentation { get; set; }
        public bool? ViewEntryLogs { get; set; }
        public bool? ViewEntryHistory { get; set; }
        public bool? ForceCheckin { get; set; }
        public bool? ApproveCheckout { get; set; }
        public bool? TemporaryAccessApprover { get; set; }
    }

    public class EntryPermissions
    {
        public Dictionary<string, EntryPermissionRole> Users { get; set; } = new();
        public Dictionary<string, EntryPermissionRole> Groups { get; set; } = new();
    }

    /// <summary>A vault-level grant. Merge ORs another grant in; ToEntryPermission keeps the entry rights.</summary>
    public class VaultPermission
    {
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
        public bool ManageEntryTemplates { get; set; }
        public bool ManageGlobalImages { get; set; }
        public bool ManageGlobalMacrosScriptsTools { get; set; }
        public bool ManageGlobalVpns { get; set; }

        public void Merge(VaultPermission other)
        {
            if (other == null)
                return;
            foreach (var p in typeof(VaultPermission).GetProperties().Where(p => p.PropertyType == typeof(bool)))
                p.SetValue(this, (bool)p.GetValue(this) | (bool)p.GetValue(other));
        }

        public EntryPermission ToEntryPermission() => new()
        {
            ViewEntries = ViewEntries, AddEntries = AddEntries, EditEntries = EditEntries, DeleteEntries = DeleteEntries,
            ExecuteEntries = ExecuteEntries, ViewPassword = ViewPassword, ViewSensitive = ViewSensitive,
            ViewPasswordHistory = ViewPasswordHistory, ViewSensitiveHistory = ViewSensitiveHistory,
            ManageAttachments = ManageAttachments, ManageDocumentation = ManageDocumentation, ViewEntryLogs = ViewEntryLogs,
            ViewEntryHistory = ViewEntryHistory, ForceCheckin = ForceCheckin, ApproveCheckout = ApproveCheckout,
            TemporaryAccessApprover = TemporaryAccessApprover,
        };
    }

    public class VaultPermissionRole : VaultPermission { public Guid RoleId { get; set; } }

    public class VaultAccessRequest
    {
        public Guid Id { get; set; }
        public Guid VaultId { get; set; }
        public Guid RequestFor { get; set; }
        public Guid ApproverId { get; set; }
        public string RequesterMessage { get; set; }
        public string ApproverMessage { get; set; }
        public TemporaryAccessRequestStatus Status { get; set; }
        public VaultPermissionRole VaultPermissionRole { get; set; }
        public Audit Audit { get; set; } = new();
    }

    /// <summary>A request for temporary rights on an entry; the ToDTO methods give the body of each call.</summary>
    public class TemporaryAccessRequest
    {
        public Guid Id { get; set; }
        public Guid VaultId { get; set; }
        public Guid EntryId { get; set; }
        public string EntryName { get; set; }
        public Guid RequestFor { get; set; }
        public Guid ApproverId { get; set; }
        public string RequesterMessage { get; set; }
        public string ApproverMessage { get; set; }
        public int? RequestedMinutes { get; set; }
        public int ExpiresInMinutes { get; set; }
        public bool CustomTimeFrame { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public EntryPermissionRole EntryPermission { get; set; }
        public EntryPermissionRole RequestedEntryPermission { get; set; }
        public HashSet<Guid> LinkedEntriesIds { get; set; }
        public TemporaryAccessRequestStatus TemporaryAccessRequestStatus { get; set; }
        public Audit Audit { get; set; }

        private TemporaryAccessRequestDto ToDTO(bool withPermission) => new()
        {
            Id = Id, EntryId = EntryId, RequestFor = RequestFor, ApproverId = ApproverId, RequesterMessage = RequesterMessage,
            ApproverMessage = ApproverMessage, RequestedMinutes = RequestedMinutes, ExpiresInMinutes = ExpiresInMinutes,
            CustomTimeFrame = CustomTimeFrame, StartTime = StartTime, EndTime = EndTime,
            EntryPermission = withPermission ? RequestedEntryPermission ?? EntryPermission : null, LinkedEntriesIds = LinkedEntriesIds,
        };

        public TemporaryAccessRequestDto ToDTOCreate() => ToDTO(true);
        public TemporaryAccessRequestDto ToDTOGrant() => ToDTO(true);
        public TemporaryAccessRequestDto ToDTOApprove() => ToDTO(true);
        public TemporaryAccessRequestDto ToDTODeny() => ToDTO(false);
    }

    public class TemporaryAccessRequestDto
    {
        public Guid Id { get; set; }
        public Guid EntryId { get; set; }
        public Guid RequestFor { get; set; }
        public Guid ApproverId { get; set; }
        public string RequesterMessage { get; set; }
        public string ApproverMessage { get; set; }
        public int? RequestedMinutes { get; set; }
        public int ExpiresInMinutes { get; set; }
        public bool CustomTimeFrame { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public EntryPermission EntryPermission { get; set; }
        public HashSet<Guid> LinkedEntriesIds { get; set; }
    }

    public class CheckoutApprovalRequest
    {
        public Guid Id { get; set; }
        public Guid VaultId { get; set; }
        public Guid EntryId { get; set; }
        public string EntryName { get; set; }
        public Guid ApproverId { get; set; }
        public Guid ApproverIdToNotify { get; set; }
        public string ApproverMessage { get; set; }
        public string RequesterMessage { get; set; }
        public int RequestedMinutes { get; set; }
        public int ExpiresInMinutes { get; set; }
        public bool ResetPasswordOnCheckin { get; set; }
        public CheckoutApprovalRequestStatus Status { get; set; }
        public Audit Audit { get; set; }
    }
}
