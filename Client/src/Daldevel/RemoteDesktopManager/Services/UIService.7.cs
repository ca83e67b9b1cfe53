using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Core;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        private partial class SelectedKasperskyEntry : Core.ISelectKasperskyPasswordManagerEntryResult
        {
            /// <summary>
            /// Like every result type here, each member is a plain auto-property, so anything the
            /// dialog leaves unset stays null, false or zero.
            /// </summary>
            public PasswordManagerAccess.Kaspersky.Credentials SelectedCredentials { get; set; }
            public bool Canceled { get; set; }
        }

        private class SelectedZohoVaultEntry : Core.ISelectedZohoVaultEntry
        {
            public PasswordManagerAccess.ZohoVault.Account Account { get; set; }
            public bool Canceled { get; set; }
        }

        /// <summary>
        /// The outcome comes back as a DialogResult rather than a Canceled flag, so callers compare
        /// it against DialogResult values instead of testing a boolean.
        /// </summary>
        private class SelectTemplateResult : Core.ISelectTemplateResult
        {
            public System.Windows.Forms.DialogResult Result { get; set; }
            public string TemplateId { get; set; }
            /// <summary>
            /// Holds template ids as Guids next to the single string TemplateId; nothing in this
            /// class keeps the two consistent.
            /// </summary>
            public Guid[] TemplateIds { get; set; }
            public bool UseCredentialsFromTemplate { get; set; }
        }

        private class SelectTrueKeyEntryResult : Core.ISelectTrueKeyEntryResult
        {
            public bool Canceled { get; set; }
            public PasswordManagerAccess.TrueKey.Account SelectedAccount { get; set; }
        }

        private class SupportMessageResult : Core.ISupportMessageResult
        {
            public bool Canceled { get; set; }
            public Business.EmailInfo EmailInfo { get; set; }
            public bool SendApplicationLogs { get; set; }
            public bool SendDataSourceInfo { get; set; }
            public bool SendDiagnostic { get; set; }
        }

        /// <summary>
        /// The flag is called Cancel here, not Canceled, as in UserLoginResult and
        /// DontAskYesNoQuestionResult; keep the name the interface declares.
        /// </summary>
        private class TeamPassCredentialSelectionResult : Core.ITeamPassCredentialSelectionResult
        {
            public string AccountID { get; set; }
            public string AccountName { get; set; }
            public bool Cancel { get; set; }
            public string Login { get; set; }
            public string Password { get; set; }
        }

        private class SelectPasswordSafeEntryResult : Core.ISelectPasswordSafeEntryResult
        {
            public bool Canceled { get; set; }
            public Business.CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; set; }
            public string Password { get; set; }
            public string Username { get; set; }
        }

        private class SelectPamEntryResult : Core.ISelectPamEntry
        {
            public bool Canceled { get; set; }
            public string EntryID { get; set; }
            public string EntryName { get; set; }
            public string RepositoryID { get; set; }
        }

        private class SelectSecretServerRestEntryResult : Core.ISelectSecretServerRestEntryResult
        {
            public bool Canceled { get; set; }
            /// <summary>
            /// Nullable, so an unset id can be told apart from a real id of 0.
            /// </summary>
            public int? ID { get; set; }
            public string Name { get; set; }
            public string SecretTemplateName { get; set; }
        }

        private class SelectPleasantPasswordServerEntry : Core.ISelectPleasantPasswordServerEntry
        {
            public bool Canceled { get; set; }
            public string ID { get; set; }
            public string Name { get; set; }
        }

        private class ExportModeResult : IExportModeResult
        {
            public bool Canceled { get; set; }
            public bool ExcludeShortcuts { get; set; }
            /// <summary>
            /// An enum left unset holds the RDMExportVersion member whose value is 0.
            /// </summary>
            public RDMExportVersion ExportFileVersion { get; set; }
            public string FileName { get; set; }
            public bool IncludeAttachments { get; set; }
            public bool IncludeCredentials { get; set; }
            public bool IncludeDocumentation { get; set; }
            public bool IncludeFavorite { get; set; }
            public bool IncludeSecurityGroups { get; set; }
            public string MasterKey { get; set; }
            public bool RemoveAllFolders { get; set; }
        }

        private class SelectPMProEntry : ISelectPMProEntry
        {
            public string AccountID { get; set; }
            public string AccountName { get; set; }
            public bool Canceled { get; set; }
            public string ResourceID { get; set; }
            public string ResourceName { get; set; }
        }

        /// <summary>
        /// Carries the Keeper SDK's own duration, push-action and channel types, so this type
        /// depends on KeeperSdk; the outcome travels in DialogResult, not a Canceled flag.
        /// </summary>
        private class KeeperTwoFactorResult : IKeeperTwoFactorResult
        {
            public System.Windows.Forms.DialogResult DialogResult { get; set; }
            public string Code { get; set; }
            public KeeperSecurity.Authentication.TwoFactorDuration Duration { get; set; }
            public KeeperSecurity.Authentication.TwoFactorPushAction PushAction { get; set; }
            public KeeperSecurity.Authentication.ITwoFactorChannelInfo ChannelInfo { get; set; }
        }

        private class SelectKeepassEntry : Core.ISelectKeePassEntry
        {
            public Business.CredentialInfo CustomCredentials { get; set; }
            public bool IsCustomCredentials { get; set; }
            public Business.KeePassAccount KeePassAccount { get; set; }
            public bool Canceled { get; set; }
        }

        private class SelectKeeperEntry : Core.ISelectKeeperEntry
        {
            public bool Canceled { get; set; }
            public Business.IKeeperRecord SelectedEntry { get; set; }
        }

        private class RSASecurIDOTPResult : IRSASecurIDOTPResult
        {
            public bool Canceled { get; set; }
            public string OTP { get; set; }
        }

        private class SecretServerSecurityPromptResult : Core.ISecretServerSecurityPromptResult
        {
            public bool Canceled { get; set; }
            public string DoubleLockPassword { get; set; }
            /// <summary>
            /// DateTime is a value type, so an unset ExpirationDate reads as DateTime.MinValue
            /// rather than null.
            /// </summary>
            public DateTime ExpirationDate { get; set; }
            public string Reason { get; set; }
        }

        private class SelectedBeyondTrustSafePasswordResult : Core.ISelectBeyondTrustSafePasswordResult
        {
            public bool Canceled { get; set; }
            public Business.BeyondTrustPasswordSafeConsoleAccount Account { get; set; }
        }

        private class SelectedDaldevelHubEntry : ISelectDaldevelHubEntry
        {
            public bool Canceled { get; set; }
            public Business.Connection SelectedEntry { get; set; }
        }

        /// <summary>
        /// Uses Success instead of Canceled; RefreshToken stays null unless the dialog sets it.
        /// </summary>
        private class GoogleDriveAuthenticationResult : IGoogleDriveAuthenticationResult
        {
            public string RefreshToken { get; set; }
            public bool Success { get; set; }
        }

        private class DuoAuthenticationResult : IDuoAuthenticationResult
        {
            public bool Canceled { get; set; }
            public bool IsAllowed { get; set; }
            public Business.Entities.RDMSLoginInfo LoginInfo { get; set; }
            public string Passcode { get; set; }
        }

        private class OpenTrueKeyResult : Core.IOpenTrueKeyResult
        {
            public bool Canceled { get; set; }
            public PasswordManagerAccess.TrueKey.Vault Vault { get; set; }
        }

        private class SelectedDisplayMonitor : Core.ISelectDisplayMonitorResult
        {
            public bool Canceled { get; set; }
            public DisplayMonitor SelectedMonitor { get; set; }
        }

        private class UserLoginResult : IUserLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
        }

        private class SelectITPortalEntryResult : Core.ISelectITPortalEntryResult
        {
            public bool Canceled { get; set; }
            public Business.ITPortalCredential ITPortalCredential { get; set; }
        }

        private class SharePasswordResult : Core.ISharePasswordResult
        {
            public bool Canceled { get; set; }
            public string Key { get; set; }
            public string Passphrase { get; set; }
            public bool TrustThisDevice { get; set; }
        }

        private class TwoFactorConfigurationResult : Core.ITwoFactorConfigurationResult
        {
            public bool Canceled { get; set; }
            public Business.TwoFactorInfo Info { get; set; }
        }

        private class HashiCorpVaultUnsealResult : Core.IHashiCorpVaultUnsealResult
        {
            public bool Canceled { get; set; }
            public string Key { get; set; }
        }

        private class StatusMessageResult : Core.IStatusMessageResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
        }

        private class DontAskYesNoQuestionResult : IDontAskAgainYesNoQuestionResult
        {
            public bool DontAskAgain { get; set; }
            public bool Cancel { get; set; }
        }

        /// <summary>
        /// VaultOwnerName and VaultOwnerID are separate lists with no initializer, so both start
        /// null, and nothing here keeps them the same length or order.
        /// </summary>
        private class OffBoardingResult : IOffboardingResult
        {
            public bool Canceled { get; set; }
            public bool TransferVault { get; set; }
            public string VaultName { get; set; }
            public List<string> VaultOwnerName { get; set; }
            public List<string> VaultOwnerID { get; set; }
        }

        private class PromptGrantTemporaryAccessResult : IPromptGrantTemporaryAccessResult
        {
            public bool Canceled { get; set; }
            public Business.Entities.AccessRequestEntity Request { get; set; }
        }

        private class SelectedImagesToMigrateResult : Core.ISelectedImagesToMigrateResult
        {
            public bool Canceled { get; set; }
            /// <summary>
            /// Starts null rather than empty; check it before iterating.
            /// </summary>
            public List<Business.CustomImageInfo> Images { get; set; }
            public string Folder { get; set; }
        }

        private class SelectedDuplicateImageResult : Core.ISelectedDuplicateImageResult
        {
            /// <summary>
            /// A bare int with no enum in this type; its meaning is set by whichever dialog fills
            /// it.
            /// </summary>
            public int Result { get; set; }
            public bool ApplyToAllDuplicates { get; set; }
        }
    }
}
