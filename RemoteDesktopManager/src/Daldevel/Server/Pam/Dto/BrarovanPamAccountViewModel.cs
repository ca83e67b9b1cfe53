using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A PAM account (or folder) as the server lists it.</summary>
    public class BrarovanPamAccountViewModel
    {
        public Guid Id { get; set; }

        public string Label { get; set; }

        public string Username { get; set; }

        public string Description { get; set; }

        public Daldevel.RemoteDesktopManager.PamConnectionType? CredentialType { get; set; }

        public Guid PamVaultId { get; set; }

        public Guid? FolderId { get; set; }

        public string FolderName { get; set; }

        public List<BrarovanPamFolderPathItem> FolderPathItems { get; set; }

        public bool IsFolder { get; set; }

        public bool HasChildren { get; set; }

        public string ImageName { get; set; }

        public byte[] ImageBytes { get; set; }

        public Guid? ProviderId { get; set; }

        public string ProviderName { get; set; }

        public Guid? ProviderTemplateId { get; set; }

        public string ProviderTemplateName { get; set; }

        public string[] Tags { get; set; }

        public DateTime? CreatedDateTime { get; set; }

        public DateTime? UpdatedDateTime { get; set; }

        public string UpdatedBy { get; set; }

        public DateTime? LastPasswordUpdate { get; set; }

        public DateTime? LastHeartbeatDateTime { get; set; }

        public bool LastHeartbeatSuccessful { get; set; }

        public int? ScheduleFrequency { get; set; }

        public Daldevel.Server.Managers.Pam.Enums.ResetPasswordFrequencyUnit? ScheduleFrequencyUnit { get; set; }

        public bool IsOtpConfigured { get; set; }

        public bool IsUnmanaged { get; set; }

        public List<Daldevel.RemoteDesktopManager.ScriptCommandType> EnabledTemplateCommandType { get; set; }

        public List<BrarovanPamCheckout> Checkouts { get; set; }

        public Daldevel.RemoteDesktopManager.Business.PamPermissions Permissions { get; set; }
    }
}
