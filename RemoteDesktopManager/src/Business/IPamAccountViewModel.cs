using System;
using Daldevel.Server.Managers.Pam.Enums;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A PAM account as the PAM views show it: its identity, folder, rotation state, checkouts and the user's rights.</summary>
    public interface IPamAccountViewModel
    {
        Guid? Id { get; }

        string Label { get; }

        string Username { get; }

        string Description { get; }

        PamConnectionType? CredentialType { get; }

        Guid? PamVaultId { get; }

        Guid? FolderId { get; }

        string FolderName { get; }

        string ImageName { get; }

        byte[] ImageBytes { get; }

        Guid? ProviderId { get; }

        string ProviderName { get; }

        DateTime? CreatedDateTime { get; }

        DateTime? UpdatedDateTime { get; }

        string UpdatedBy { get; }

        DateTime? LastPasswordUpdate { get; }

        DateTime? LastHeartbeatDateTime { get; }

        bool LastHeartbeatSuccessful { get; }

        int? ScheduleFrequency { get; }

        PamResetPasswordFrequencyUnit? ScheduleFrequencyUnit { get; }

        bool IsOtpConfigured { get; }

        bool IsUnmanaged { get; }

        bool ResetPasswordOnCheckin { get; }

        PamScriptCommandType[] EnabledTemplateCommandType { get; }

        PamCheckout[] Checkouts { get; }

        PamPermissions Permissions { get; }

        bool SupportsHeartbeat { get; }

        bool SupportsRotateSensitiveData { get; }

        bool CanRotateSensitiveData { get; }

        void SetCheckouts(PamCheckout[] checkouts);
    }
}
