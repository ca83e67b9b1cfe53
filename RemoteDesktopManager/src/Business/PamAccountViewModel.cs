using System;
using Daldevel.Server.Managers.Pam.Enums;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A PAM account's view model, filled from the server's account or from a PAM entry of the Hub. An
    /// unmanaged account is neither rotated nor checked by a heartbeat.
    /// </summary>
    public class PamAccountViewModel : IPamAccountViewModel
    {
        public PamAccountViewModel()
        {
        }

        /// <summary>Fills the view model from a PAM entry: its name and folder, and its PAM settings.</summary>
        public PamAccountViewModel(Connection connection)
        {
            Id = connection.ID;
            Label = connection.Name;
            Description = connection.Description;
            FolderName = connection.Group;
            ImageName = connection.ImageName;
            PamVaultId = Guid.TryParse(connection.RepositoryID, out var vaultId) ? vaultId : Guid.Empty;
            CreatedDateTime = connection.CreationDateTime;
            UpdatedDateTime = connection.UpdateDateTime;
            UpdatedBy = connection.UpdatedBy;

            var pam = connection.PAM;
            if (pam == null)
                return;

            Username = pam.Username;
            CredentialType = pam.PamType;
            ProviderId = pam.ProviderId;
            ProviderName = pam.ProviderName;
            ScheduleFrequency = pam.ScheduleFrequency;
            ScheduleFrequencyUnit = pam.ScheduleFrequencyUnit;
            LastPasswordUpdate = pam.LastPasswordUpdate;
            LastHeartbeatDateTime = pam.LastHeartbeatDateTime;
            LastHeartbeatSuccessful = pam.LastHeartbeatSuccessful;
            IsOtpConfigured = pam.IsOtpConfigured;
            IsUnmanaged = pam.IsUnManaged;
            EnabledTemplateCommandType = pam.EnabledTemplateCommandType ?? [];
            Checkouts = pam.Checkouts ?? [];
            Permissions = pam.Permissions;
        }

        public Guid? Id { get; set; }

        public string Label { get; set; }

        public string Username { get; set; }

        public string Description { get; set; }

        public PamConnectionType? CredentialType { get; set; }

        public Guid? PamVaultId { get; set; }

        public Guid? FolderId { get; set; }

        public string FolderName { get; set; }

        public PamFolderPathItem[] FolderPathItems { get; set; } = [];

        public bool IsFolder { get; set; }

        public bool HasChildren { get; set; }

        public string ImageName { get; set; }

        public byte[] ImageBytes { get; set; }

        public Guid? ProviderId { get; set; }

        public string ProviderName { get; set; }

        public Guid? ProviderTemplateId { get; set; }

        public string ProviderTemplateName { get; set; }

        public string[] Tags { get; set; } = [];

        public DateTime? CreatedDateTime { get; set; }

        public DateTime? UpdatedDateTime { get; set; }

        public string UpdatedBy { get; set; }

        public DateTime? LastPasswordUpdate { get; set; }

        public DateTime? LastHeartbeatDateTime { get; set; }

        public bool LastHeartbeatSuccessful { get; set; }

        public int? ScheduleFrequency { get; set; }

        public PamResetPasswordFrequencyUnit? ScheduleFrequencyUnit { get; set; }

        public bool IsOtpConfigured { get; set; }

        public bool IsUnmanaged { get; set; }

        public bool ResetPasswordOnCheckin { get; set; }

        public virtual PamScriptCommandType[] EnabledTemplateCommandType { get; set; } = [];

        public virtual PamCheckout[] Checkouts { get; set; } = [];

        public virtual PamPermissions Permissions { get; set; }

        public bool SupportsHeartbeat => !IsUnmanaged;

        public bool SupportsRotateSensitiveData => !IsUnmanaged;

        public bool CanRotateSensitiveData => Permissions?.CanRotateSensitiveData ?? false;

        public void SetCheckouts(PamCheckout[] checkouts)
        {
            Checkouts = checkouts ?? [];
        }
    }
}
